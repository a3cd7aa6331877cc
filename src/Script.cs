/*
 * Loads a script of acts from an XML text asset in Resources; each act carries Background, Title
 * and Line attributes. Load reads the whole document into ScriptInXML and reports whether it holds
 * at least one act. LoadedActs returns those acts, so Load must run first.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[System.Reflection.ObfuscationAttribute(ApplyToMembers=false)]
public class Script
{
	private ScriptInXML m_scriptInXML;
	
	[XmlRoot("Script")]
	public class ScriptInXML
	{
		[XmlElement("Act")]
		public Act[] Acts 
		{
			get { return m_allActs; }
			set { m_allActs = value; }
		}
		
		/// <summary>
		/// Starts as an empty array, so Acts.Length is still readable if the serializer never
		/// assigns the property.
		/// </summary>
		private Act[] m_allActs = new Act[0];
		
		//------------------------------------------------------------------------------------------
		public class Act
		{
			/// <summary>
			/// Each Act element's Background, Title and Line attributes map to these fields, and a
			/// missing attribute leaves its field null.
			/// </summary>
			[XmlAttribute("Background")]
			public string m_strBackground = null;
			[XmlAttribute("Title")]
			public string m_strTitle = null;
			[XmlAttribute("Line")]
			public string m_strLine = null;
			
			public string Background 
			{
				get { return m_strBackground; }
			}
			public string Title
			{
				get { return m_strTitle; }
			}
			public string Line
			{
				get { return m_strLine; }
			}
			
			public bool IsValid()
			{
				return true;
			}
		}
	}
	
	protected void LoadFromXML(TextAsset textAsset)
	{
		MemoryStream _mems = new MemoryStream(textAsset.bytes);
		
		TextReader _tr = new StreamReader(_mems);
		XmlSerializer _deserializer = new XmlSerializer(typeof(ScriptInXML));
		
		m_scriptInXML = (ScriptInXML)_deserializer.Deserialize(_tr);
		_tr.Close();
		_tr.Dispose();
		
		_mems.Close();
		_mems.Dispose();
	}// LoadFromXML
	
	public bool Load(string strScriptTextAsset)
	{
		TextAsset textAsset = (TextAsset) Resources.Load(strScriptTextAsset, typeof(TextAsset));
		LoadFromXML(textAsset);
		
		return m_scriptInXML.Acts.Length > 0;
	}
	
	public ScriptInXML.Act[] LoadedActs()
	{
		return m_scriptInXML.Acts;
	}
}
