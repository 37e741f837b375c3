// Stand-in for the Leppy script engine (Caldarix.Leppy): its dictionaries and the analysed document.
using System;
using System.Collections.Specialized;
using System.Xml;

namespace Caldarix.Leppy
{
	/// <summary>
	/// String keys to objects; Keys enumerate in the order added and a missing key reads as null.
	/// </summary>
	public class StrObjDictionary : OrderedDictionary
	{
	}

	/// <summary>
	/// The objects of one analysed document by id.
	/// </summary>
	public class DocumentWrapper : StrObjDictionary
	{
		private string m_Name;
		private XmlDocument m_Document;
		private XmlNamespaceManager m_NamespaceManager;

		internal DocumentWrapper(string Name, XmlDocument Document)
		{
			m_Name = Name;
			m_Document = Document;
			// Every xmlns:prefix declared on the root, so that prefixed XPath queries resolve.
			m_NamespaceManager = new XmlNamespaceManager(Document.NameTable);
			foreach (XmlAttribute a in Document.DocumentElement.Attributes)
				if (a.Prefix == "xmlns")
					m_NamespaceManager.AddNamespace(a.LocalName, a.Value);
		}

		public string Name
		{
			get { return m_Name; }
		}

		public XmlDocument Document
		{
			get { return m_Document; }
		}

		public XmlNamespaceManager NamespaceManager
		{
			get { return m_NamespaceManager; }
		}
	}
}
