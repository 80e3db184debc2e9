/*
 * Builds the display frames described by a display rule file and passes display operations on to
 * the gadgets inside them. Start clears the frames and runs the rule parser. The parser's
 * GadgetFrameCreated and GadgetCreated events fill _frames and each frame's ChildGadgets during
 * the parse, so the frames exist only after a successful Start. Later calls such as
 * UpdateDataEntity, ResetDataField and the selectable methods walk every GadgetFrame and forward
 * to each child gadget. Gadget entities, whether present at creation or added later, are
 * registered with the device unit service and raised again as GadgetEntityAdded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using System.Xml;
using System.IO;

using TalbeNia.Shared;

using TalbeNia.Shared.NASA;

using TalbeNia.Shared.Gadget;


namespace TalbeNia.Service
{
	/// <summary>
	/// DisplayService는 화면에 Display하기 위하여 정의한 DisplayRule.xml 파일을 분석하여
	/// Display 모듈에게 Gadget및 Device 정보를 전달한다.
	/// </summary>
	public class DisplayService
	{
		/// <summary>
		/// Frame 정보들
		/// </summary>
		private NotificationCollection<FrameBase> _frames;
		public NotificationCollection<FrameBase> Frames { get { return _frames; } }

		private DisplayRuleParser _ruleParser;
		/// <summary>
		/// Xml에서 선언된 디스플레이될 프레임의 수를 반환
		/// </summary>
		public int TotalDispFrames { get { return _ruleParser.TotalDispFrames; } }

		/// <summary>
		/// The parser events are wired once here, so every later Start reuses the same handlers and
		/// the same _frames instance.
		/// </summary>
		public DisplayService()
		{
			_frames = new NotificationCollection<FrameBase>();
			_ruleParser = new DisplayRuleParser();
			_ruleParser.GadgetFrameCreated += new EventHandler<CreateContentEventArgs<GadgetFrame>>( ParserGadgetFrameCreated );
			_ruleParser.GadgetCreated += new EventHandler<CreateContentEventArgs<GadgetBase>>( ParserGadgetCreated );
		}

		/// <summary>
		/// Every element of _frames must be a GadgetFrame, because the foreach casts each one and
		/// any other FrameBase would throw InvalidCastException.
		/// </summary>
		public void AddContent( DeviceUnit device )
		{
			foreach( GadgetFrame frame in _frames )
			{
				frame.AddContent( device );
			}
		}

		/// <summary>
		/// Returns true and raises ServiceStarted when the parser accepts the file with the
		/// configured metric. Otherwise it clears any frames built before the failure, raises
		/// StartFailed and returns false.
		/// </summary>
		public bool Start( string displayFilePath )
		{
			_frames.Clear();

			if (_ruleParser.Parse(displayFilePath, ServiceManager.ConfigService.CurrentMetric)) //파싱에 성공한 경우
			{
				OnStarted();
				return true;
			}

			Reset();	// 파싱에 실패한 경우 가젯 객체들 제거
			OnStartFailed();
			return false;
		}

		/// <summary>
		/// Data Entity 업데이트 했단 mssege를 display에게 보낸다
		/// </summary>
		/// <param name="thisData"></param>
		public void UpdateDataEntity( DataEntity thisData )
		{
			foreach( FrameBase frame in _frames )
			{
				if( frame is GadgetFrame)
				{   //(3)
					(frame as GadgetFrame).UpdateDataEntity( thisData );
				}
			}

			
			// Raised only after all frames have been updated, so listeners see the gadgets' new
			// state.
			OnDataEntityUpdated( thisData );
		}

		/// <summary>
		/// 가젯에 출력되는 스트링 중 DeviceUnit에 종속되지 않는 가젯 데이터를 초기화 한다.
		/// </summary>
		public void ResetDataField()
		{
			foreach( FrameBase frame in _frames )
			{
				if( frame is GadgetFrame)
				{   //(2)
					foreach( GadgetBase gadget in ( frame as GadgetFrame).ChildGadgets )
					{
						gadget.ResetDataField();
					}
				}
			}
		}

		//gadgetEntity를 얻어내는 메소드

		public GadgetEntity GetGadgetEntity( DisplayKEY key )
		{
			// Returns the first non-null entity for which a gadget's GetValueEntity reports a
			// match, searching frames and gadgets in list order. If none matches, the result is
			// whatever the last GetValueEntity call left in entity, or null when no gadget was
			// asked.
			GadgetEntity entity = null;

			foreach( FrameBase frame in _frames )
			{
				if( frame is GadgetFrame)
				{   //(3)
					foreach( GadgetBase gadget in ( frame as GadgetFrame).ChildGadgets )
					{
						if( gadget.GetValueEntity( key, out entity) )
						{
							if( entity != null)
							{
								return entity;
							}                                        
						}
					}
				}//(3)
			}
			
			return entity;
		}

		public event EventHandler<GagetEntityEventArgs> GadgetEntityAdded;
		/// <summary>
		/// The entity is registered with the device unit service before GadgetEntityAdded is
		/// raised, so handlers can rely on the registration.
		/// </summary>
		public void OnGagetValueEntityAdded( GadgetEntity value )
		{
			ServiceManager.DeviceUnitService.RegisterGadgetEntity( value );
			

			if (GadgetEntityAdded != null) GadgetEntityAdded(this, new GagetEntityEventArgs(value));
		}

		public void SetGadgetEntitySelectable( int securityClass , List<GadgetEntity> selectedEntities )
		{    
			foreach( FrameBase frame in _frames )
			{
				if( frame is GadgetFrame)
				{   //(3)
					foreach( GadgetBase gadget in ( frame as GadgetFrame).ChildGadgets )
					{
						gadget.SetGadgetEntitySelectable( securityClass , selectedEntities );
					}
				}//(3)
			}
		}

		public void ResetGadgetEntitySelectable()
		{    
			foreach (FrameBase frame in _frames)
			{
				if (frame is GadgetFrame)
				{   //(3)
					foreach (GadgetBase gadget in (frame as GadgetFrame).ChildGadgets)
					{
						gadget.ResetGadgetEntitySelectable();
					}
				}//(3)
			}
		}

		//삭제한 키값으로 Selected 상태의 것들을 Selectable하게 돌려준다.
		public void RestoreSelectedToSelectable( int securityClass , string deletingKey )
		{
			foreach (FrameBase frame in _frames)
			{
				if (frame is GadgetFrame)
				{   //(3)
					foreach (GadgetBase gadget in (frame as GadgetFrame).ChildGadgets)
					{
						gadget.RestoreSelectedToSelectable(securityClass, deletingKey);
					}
				}
			}
		}

		/********************************************************************/
		private void ParserGadgetCreated( object sender, CreateContentEventArgs<GadgetBase> e )
		{
			// Attaches the gadget to the frame the parser assigned it and reports the entities it
			// already holds through the same path as later additions. Only then does it subscribe,
			// so entities present at creation go through the loop and later ones through the
			// event.
			e.Content.ParentFrame.ChildGadgets.Add( e.Content );

			
			foreach (GadgetEntity entity in e.Content.GadgetEntities)
			{
				newGadget_GadgetEntityAdded(this, new GagetEntityEventArgs(entity));
			}
			
			e.Content.GadgetValueEntityAdded += new EventHandler<GagetEntityEventArgs>(newGadget_GadgetEntityAdded);
		}

		private void ParserGadgetFrameCreated( object sender, CreateContentEventArgs<GadgetFrame> e )
		{
			_frames.Add( e.Content );
			e.Content.MenuItemClicked += new EventHandler<StringEventArgs>( HandlerFrameMenuItemClicked );
		}

		void HandlerFrameMenuItemClicked( object sender, StringEventArgs e )
		{
			// Only the two update commands reach the device unit service, and "UpdateAllLtFsv"
			// maps to UpdateAllHLtFsv.
			switch( e.Message)
			{
				case "UpdateAllHtFsv":
					ServiceManager.DeviceUnitService.UpdateAllHtFsv();
					break;
				case "UpdateAllLtFsv":
					ServiceManager.DeviceUnitService.UpdateAllHLtFsv();
					break;

				case "OpenEmptyRoomControlDialog":
					break;

				default:
					break;
			}
		}

		/// <summary>
		// DisplayService 객체 변수들을 초기화한다.
		/// </summary>
		private void Reset()
		{
			_frames.Clear();
		}

		#region EVENT_SEND
		public event EventHandler<DataEntityEventArgs> DataEntityUpdated;
		/// <summary>
		/// 가젯 값이 갱신되었단 Event를 발생시킨다
		/// </summary>
		/// <param name="thisData"></param>
		private void OnDataEntityUpdated( DataEntity thisData )
		{
			if (DataEntityUpdated != null) DataEntityUpdated(this, new DataEntityEventArgs(thisData));
		}

		#endregion

		#region EVENT_RECEIVE

		public event EventHandler ServiceStarted;
		/// <summary>
		/// Rule.xml Parse를 성공했다고 수신한다
		/// </summary>
		private void OnStarted()
		{
			if (ServiceStarted != null) ServiceStarted(this, new EventArgs());
		}

		public event EventHandler StartFailed;
		/// <summary>
		/// Rule.xml Parse를 실패했다고 수신한다
		/// </summary>
		private void OnStartFailed()
		{
			// StartFailed passes null instead of an EventArgs instance, so handlers must not
			// dereference the argument.
			if (StartFailed != null) StartFailed(this, null);
		}
		#endregion


		private void newGadget_GadgetEntityAdded(object sender, GagetEntityEventArgs e)
		{
			OnGagetValueEntityAdded(e.Value);
		}		

		/// <summary>
		/// The list must be non-empty and its first node must have a child node, or this throws.
		/// </summary>
		private string GetThisLocaleText( XmlNodeList elementList )
		{
			//<Text>Temperature</Text>
			// Text가 다음과 같은 구조라고 가정함
			// (ELEMENT Text (#PCDATA)>

			return elementList[ 0 ].FirstChild.Value;
		}


		/// <summary>
		/// Reads the whole file. If its UTF-8 text contains both the opening and closing
		/// DisplayRule tags, the bytes are returned unchanged; otherwise the result of
		/// CryptoAES.Decrypt on them is returned.
		/// </summary>
		private byte[] GetBufferDisplayXml(string fileName)
		{
			FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

			byte[] buffer = new byte[fs.Length];
			fs.Read(buffer, 0, buffer.Length);

			//암호화가 안되어 있는 경우
			string bufferString = System.Text.Encoding.UTF8.GetString(buffer);
			if (bufferString.Contains("<DisplayRule") &&
				bufferString.Contains("</DisplayRule>"))
			{
				fs.Close();
				return buffer;
			}
			

			//복호화된 데이터를 넘겨받는다.
			byte[] deBuffer = CryptoAES.Decrypt(buffer, "<DISPLAY_RULE_KEY>");
			fs.Close();
			return deBuffer;
		}

		/// <summary>
		/// Collects the entities whose Address equals deviceAddress, taking them only from
		/// ColumnTableGadget gadgets with IsGridExportSeletable set. Returns an empty list when
		/// none match.
		/// </summary>
		internal List<GadgetEntity> GetGadgetEntities(int deviceAddress)
		{
			List<GadgetEntity> result = new List<GadgetEntity>();
			foreach (FrameBase frame in _frames)
			{
				if (frame is GadgetFrame)
				{   //(3)
					foreach (GadgetBase gadget in (frame as GadgetFrame).ChildGadgets)
					{
						if (gadget is ColumnTableGadget && gadget.IsGridExportSeletable)
						{
							foreach (GadgetEntity eachGadgetEntity in gadget.GadgetEntities)
							{
								if (eachGadgetEntity.Address == deviceAddress)
								{
									result.Add(eachGadgetEntity);
								}
							}
						}
					}//(3)
				}
			}
			return result;
		}
	}
}
