// Stand-in for the Leppy script engine (Caldarix.Leppy): the builder's events and their arguments.
using System;
using System.Xml;

namespace Caldarix.Leppy
{
	public delegate void LoadDocumentEvent(object sender, LoadDocumentEventArgs e);
	public delegate void BeforeAnalysisDocumentEvent(object sender, BeforeAnalysisDocumentEventArgs e);
	public delegate void AfterAnalysisDocumentEvent(object sender, AfterAnalysisDocumentEventArgs e);
	public delegate void BeforeLoadAssemblyEvent(object sender, BeforeLoadAssemblyEventArgs e);
	public delegate void AfterLoadAssemblyEvent(object sender, AfterLoadAssemblyEventArgs e);
	public delegate void ObjectCreateEvent(object sender, ObjectCreateEventArgs e);
	public delegate void ExecuteInstructionEvent(object sender, ExecuteInstructionEventArgs e);
	public delegate void CallMethodEvent(object sender, CallMethodEventArgs e);

	public class LoadDocumentEventArgs : EventArgs
	{
		private string m_FileName;

		internal LoadDocumentEventArgs(string FileName)
		{
			m_FileName = FileName;
		}

		public string FileName
		{
			get { return m_FileName; }
		}
	}

	public class BeforeAnalysisDocumentEventArgs : EventArgs
	{
		private string m_DocName;
		private XmlDocument m_Document;

		internal BeforeAnalysisDocumentEventArgs(string DocName, XmlDocument Document)
		{
			m_DocName = DocName;
			m_Document = Document;
		}

		public string DocName
		{
			get { return m_DocName; }
		}

		public XmlDocument Document
		{
			get { return m_Document; }
		}
	}

	public class AfterAnalysisDocumentEventArgs : EventArgs
	{
		private DocumentWrapper m_Document;

		internal AfterAnalysisDocumentEventArgs(DocumentWrapper Document)
		{
			m_Document = Document;
		}

		public DocumentWrapper Document
		{
			get { return m_Document; }
		}
	}

	public class BeforeLoadAssemblyEventArgs : EventArgs
	{
		private string m_Namespace;
		private string m_URL;

		internal BeforeLoadAssemblyEventArgs(string Namespace, string URL)
		{
			m_Namespace = Namespace;
			m_URL = URL;
		}

		public string Namespace
		{
			get { return m_Namespace; }
		}

		public string URL
		{
			get { return m_URL; }
		}
	}

	public class AfterLoadAssemblyEventArgs : EventArgs
	{
		private string m_Namespace;

		internal AfterLoadAssemblyEventArgs(string Namespace)
		{
			m_Namespace = Namespace;
		}

		public string Namespace
		{
			get { return m_Namespace; }
		}
	}

	public class ObjectCreateEventArgs : EventArgs
	{
		private object m_Instance;

		internal ObjectCreateEventArgs(object Instance)
		{
			m_Instance = Instance;
		}

		public object Instance
		{
			get { return m_Instance; }
		}
	}

	public class ExecuteInstructionEventArgs : EventArgs
	{
		private XmlNode m_Instruction;

		internal ExecuteInstructionEventArgs(XmlNode Instruction)
		{
			m_Instruction = Instruction;
		}

		public XmlNode Instruction
		{
			get { return m_Instruction; }
		}
	}

	public class CallMethodEventArgs : EventArgs
	{
		private string m_MethodName;
		private XmlNode m_MethodNode;

		internal CallMethodEventArgs(string MethodName, XmlNode MethodNode)
		{
			m_MethodName = MethodName;
			m_MethodNode = MethodNode;
		}

		public string MethodName
		{
			get { return m_MethodName; }
		}

		public XmlNode MethodNode
		{
			get { return m_MethodNode; }
		}
	}
}
