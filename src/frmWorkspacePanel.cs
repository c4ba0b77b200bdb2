using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace IXMENEX
{
	/// <summary>
	/// Dockable panel holding the test workspace.
	/// </summary>
	public partial class frmWorkspacePanel : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		bool m_bSaved;
		private string m_Filename = "";

		#region overridden functions
		protected override string GetPersistString()
		{
			// Layout persistence gets "frmWorkspacePanel,<path>", or "frmWorkspacePanel," with
			// nothing after the comma when no file has been opened or saved yet.
			return ShortTypeName(this.GetType())+","+m_Filename;
		}

		private string ShortTypeName(Type t)
		{
			// "IXMENEX.frmWorkspacePanel" gives "frmWorkspacePanel".
			string[] ss=t.ToString().Split('.');
			return ss[ss.Length-1];
		}
		#endregion

		#region Constants
		const string mc_CBATest="CBATest";
		const string mc_Version="Version";
		const string mc_Tests="Tests";
		#endregion Constants

		#region frmWorkspacePanel construction
		public frmWorkspacePanel()
		{
			InitializeComponent();
		}
		#endregion frmWorkspacePanel construction

		#region File operations
		/// <summary>
		///		Opens the stuff active in this panel
		/// </summary>
		/// <param name="Filename">The file to open</param>
		/// <returns>true if opened properly else false</returns>
		public bool Open(string Filename)
		{
			FromFile(Filename);
			return true;
		}

		/// <summary>
		///		Saves the stuff active in this panel
		/// </summary>
		/// <returns></returns>
		public bool Save()
		{
			// m_bSaved is false until a file has been opened or written, so the first Save asks
			// for a name.
			if(!m_bSaved)
			{
				return SaveAs();
			}
			ToFile(m_Filename);
			return true;
		}

		/// <summary>
		///		Saves the stuff active in this panel under different filename
		/// </summary>
		/// <returns>true if saved, false if cancelled</returns>
		public bool SaveAs()
		{
			SaveFileDialog sd=new SaveFileDialog();
			// sd.Filter的初始化必须放在FilterIndex属性之前
			sd.Filter=Branding.Instance.GetBT2FilenameFilter+
				"|All files (*.*)|*.*";
			sd.FilterIndex = 0;		//  filter after assignment
			if(m_bSaved)
				sd.FileName = m_Filename;
			if(sd.ShowDialog(this)==DialogResult.Cancel)
				return false;
			// Title and tab change only if the write succeeds.
			ToFile(sd.FileName);
			this.Text = sd.FileName;	//  SaveAs的时候还是应该更新标题
			TabText = sd.FileName;		//  把标签页显示的文件路径也更新捏
			return true;
		}
		#endregion File operations
	
		#region XML operations
		private void ToFile(string Filename)
		{
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0","utf-8","yes"));

			XmlNode xmlNode=xmlDoc.AppendChild(xmlDoc.CreateElement(mc_CBATest));

			xmlNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, mc_Version, "")).InnerText=
				System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

			xmlNode.AppendChild(xmlDoc.CreateNode(XmlNodeType.Element, mc_Tests, ""));	//  各种test

			xmlDoc.Save(Filename);
			// Set only after Save returns, so a failed write keeps the earlier state.
			m_bSaved=true;
			m_Filename=Filename;
		}

		private void FromFile(string Filename)
		{
			// Open does not catch this; the exception reaches its caller.
			if(!File.Exists(Filename))
				throw new ApplicationException("File "+Filename+" not found.");

			XmlDocument xmlDoc=new XmlDocument();
			// With no resolver, loading never fetches external DTDs or entities.
			xmlDoc.XmlResolver=null;
			xmlDoc.Load(Filename);
			ParseXml(xmlDoc);

			m_bSaved=true;
			m_Filename=Filename;
		}


		private void ParseXml(XmlDocument xmlDoc)
		{
			// The root element must be CBATest, matched case-sensitively, or this throws; child
			// names below are matched ignoring case.
			foreach(XmlNode xmlNode in xmlDoc.SelectSingleNode("/"+mc_CBATest).ChildNodes)
			{
				if(xmlNode.Name=="#comment") continue;
				if(xmlNode.Name.Equals(mc_Version, StringComparison.OrdinalIgnoreCase))
				{
					//  ignore
				}
				else if(xmlNode.Name.Equals(mc_Tests, StringComparison.OrdinalIgnoreCase))
				{
					//  tests部分ignore
					return;
				}
			}
		}
		#endregion XML operations
	
		#region Clean-up code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

			}
			base.Dispose( disposing );
		}
		#endregion Clean-up code
	}
}
