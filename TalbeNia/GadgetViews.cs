/*
 * Shows two kinds of gadget as WinForms controls and keeps them current through the gadgets' own
 * events. TableGadgetView lays a ColumnTableGadget out as a grid: rows come from the gadget's
 * items, and columns are added as entities with new addresses appear. ImageGadgetView puts the
 * ImageGadget's picture under one label per factor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.View;

namespace TalbeNia
{
    /// <summary>
    /// A ColumnTableGadget as a list: a row per item, a column per joined unit.
    /// </summary>
    public class TableGadgetView : GadgetUIBase
    {
        private ListView _list = new ListView();
        private ColumnTableGadget _gadget;

        public TableGadgetView(ColumnTableGadget gadget)
        {
            _gadget = gadget;
            _list.Dock = DockStyle.Fill;
            _list.View = System.Windows.Forms.View.Details;
            _list.GridLines = true;
            // Column 0 holds the item names, and ColumnOf adds the address columns after it.
            _list.Columns.Add(gadget.Name, 200);
            foreach (var item in gadget.Items)
                _list.Items.Add(item.Value);
            Controls.Add(_list);

            foreach (GadgetEntity entity in gadget.GadgetEntities)
                AddEntity(entity);
            // Entities that join later get their column and cell the same way as those present
            // now.
            gadget.GadgetValueEntityAdded += (sender, e) => AddEntity(e.Value);
        }

        private void AddEntity(GadgetEntity entity)
        {
            int column = ColumnOf(entity.Address);
            // The row is the item whose key equals the entity's protocol ID. With no such item,
            // FindIndex gives -1 and the indexer below throws.
            int row = _gadget.Items.FindIndex(item => item.Key == entity.ProtocolID.ProtocolID);
            ListViewItem listItem = _list.Items[row];
            // A new row has one sub-item, so reaching column 2 first adds two empty ones.
            while (listItem.SubItems.Count <= column)
                listItem.SubItems.Add("");
            listItem.SubItems[column].Text = entity.ToString();
            entity.ValueChanged += (sender, e) => listItem.SubItems[column].Text = entity.ToString();
        }

        private int ColumnOf(int address)
        {
            // For example, address 0x200101 gives "20.01.01", so entities with the same address
            // share a column, and an unseen address gets a new 110-pixel one.
            string text = (address >> 16).ToString("X2") + "." + ((address >> 8) & 0xFF).ToString("X2") + "." + (address & 0xFF).ToString("X2");
            foreach (ColumnHeader header in _list.Columns)
            {
                if (header.Text == text)
                    return header.Index;
            }
            return _list.Columns.Add(text, 110).Index;
        }
    }

    /// <summary>
    /// An ImageGadget: its image with each factor's name and value at its place.
    /// </summary>
    public class ImageGadgetView : GadgetUIBase
    {
        public ImageGadgetView(ImageGadget gadget)
        {
            PictureBox picture = new PictureBox();
            picture.Dock = DockStyle.Fill;
            picture.Image = gadget.DataSource;
            foreach (FactorInfo factor in gadget.FactorInfos)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.BackColor = Color.White;
                // Each label is a child of the picture box, so the factor's location is measured
                // from the picture's top-left corner.
                label.Location = new Point(factor.LocationX, factor.LocationY);
                label.Text = factor.Name + ": " + factor.TextValue + " " + factor.Unit;
                factor.PropertyChanged += (sender, e) => label.Text = factor.Name + ": " + factor.TextValue + " " + factor.Unit;
                picture.Controls.Add(label);
            }
            Controls.Add(picture);
        }
    }
}
