using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalbeNia.View
{
    /// <summary>
    /// Device UI의 기본 뷰
    /// </summary>
    public abstract class GadgetUIBase : UserControl
    {
        /// <summary>
        /// Holds designer-created components. It stays null until the designer adds one, which
        /// Dispose checks before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public GadgetUIBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GadgetUIBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GadgetUIBase";
            this.Size = new System.Drawing.Size(312, 279);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
