// Stand-in for the Leppy script engine (Caldarix.Leppy): the builder that analyses scripts and the
// processor that carries out their instructions.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using Caldarix.Leppy.Expression;

namespace Caldarix.Leppy
{
	public class Leppy
	{
		public static IUIBuilder NewBuilder()
		{
			return new UIBuilder();
		}
	}

	public interface IUIBuilder
	{
		IProcessor Processor { get; set; }
		StrObjDictionary Documents { get; }
		Evaluator Expression { get; }

		event LoadDocumentEvent OnLoadDocument;
		event BeforeAnalysisDocumentEvent OnBeforeAnalysisDocument;
		event AfterAnalysisDocumentEvent OnAfterAnalysisDocument;
		event BeforeLoadAssemblyEvent OnBeforeLoadAssembly;
		event AfterLoadAssemblyEvent OnAfterLoadAssembly;
		event ObjectCreateEvent OnObjectCreate;
		event ExecuteInstructionEvent OnBeforeExecuteInstruction;
		event CallMethodEvent OnCallMethod;

		void Clear();
		void Load(XmlDocument Document, string BaseDirectory, string Name);
		ValueObject Evaluate(string Text);
	}

	public interface IProcessor
	{
		void Execute(IUIBuilder Builder, DocumentWrapper Document, XmlElement Instruction);
	}

	public class DefaultProcessor : IProcessor
	{
		public void Execute(IUIBuilder Builder, DocumentWrapper Document, XmlElement Instruction)
		{
			if (Instruction.Name == "set")
			{
				string id = Instruction.GetAttribute("object");
				object o = Document[id];
				if (o == null)
					throw new Exception(string.Format("Object {0} does not exist", id));
				Invoker.setAttribute(o, Instruction.GetAttribute("property"), Builder.Evaluate(Instruction.GetAttribute("value")).Value);
			}
			else if (Instruction.Name == "call")
				((UIBuilder)Builder).CallMethod(Document, Instruction.GetAttribute("method"));
		}
	}

	internal class UIBuilder : IUIBuilder
	{
		private IProcessor m_Processor;
		private StrObjDictionary m_Documents = new StrObjDictionary();
		// Loaded namespaces to the assemblies their classes are created from.
		private StrObjDictionary m_Namespaces = new StrObjDictionary();
		private Evaluator m_Expression = new Evaluator();

		public event LoadDocumentEvent OnLoadDocument;
		public event BeforeAnalysisDocumentEvent OnBeforeAnalysisDocument;
		public event AfterAnalysisDocumentEvent OnAfterAnalysisDocument;
		public event BeforeLoadAssemblyEvent OnBeforeLoadAssembly;
		public event AfterLoadAssemblyEvent OnAfterLoadAssembly;
		public event ObjectCreateEvent OnObjectCreate;
		public event ExecuteInstructionEvent OnBeforeExecuteInstruction;
		public event CallMethodEvent OnCallMethod;

		public IProcessor Processor
		{
			get { return m_Processor; }
			set { m_Processor = value; }
		}

		public StrObjDictionary Documents
		{
			get { return m_Documents; }
		}

		public Evaluator Expression
		{
			get { return m_Expression; }
		}

		public void Clear()
		{
			m_Documents.Clear();
			m_Namespaces.Clear();
		}

		public ValueObject Evaluate(string Text)
		{
			return m_Expression.Evaluate(Text);
		}

		/// <summary>
		/// Analyses a document; includes and assembly files resolve against BaseDirectory, or the
		/// document's own folder when it is null. A document with no root element is skipped.
		/// </summary>
		public void Load(XmlDocument Document, string BaseDirectory, string Name)
		{
			if (Document.DocumentElement == null)
				return;
			if (BaseDirectory == null)
				BaseDirectory = Document.BaseURI.Length == 0 ? Environment.CurrentDirectory : Path.GetDirectoryName(new Uri(Document.BaseURI).LocalPath);
			if (OnBeforeAnalysisDocument != null)
				OnBeforeAnalysisDocument(this, new BeforeAnalysisDocumentEventArgs(Name, Document));
			DocumentWrapper doc = new DocumentWrapper(Name, Document);
			m_Documents[Name] = doc;
			foreach (XmlNode n in Document.DocumentElement.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null || e.Name == "method")
					continue;
				if (e.Name == "assembly")
					LoadAssembly(e.GetAttribute("namespace"), e.GetAttribute("url"), BaseDirectory);
				else if (e.Name == "include")
					Include(Path.Combine(BaseDirectory, e.GetAttribute("file")));
				else if (e.Name == "object")
					CreateObject(doc, e);
				else
					Execute(doc, e);
			}
			if (OnAfterAnalysisDocument != null)
				OnAfterAnalysisDocument(this, new AfterAnalysisDocumentEventArgs(doc));
		}

		private void LoadAssembly(string Namespace, string URL, string BaseDirectory)
		{
			if (OnBeforeLoadAssembly != null)
				OnBeforeLoadAssembly(this, new BeforeLoadAssemblyEventArgs(Namespace, URL));
			string file = Path.Combine(BaseDirectory, URL);
			try
			{
				m_Namespaces[Namespace] = File.Exists(file) ? Assembly.LoadFrom(file) : Assembly.Load(URL);
			}
			catch (Exception)
			{
				throw new Exception(string.Format("Assembly {0} can not be loaded", URL));
			}
			if (OnAfterLoadAssembly != null)
				OnAfterLoadAssembly(this, new AfterLoadAssemblyEventArgs(Namespace));
		}

		private void Include(string FileName)
		{
			if (OnLoadDocument != null)
				OnLoadDocument(this, new LoadDocumentEventArgs(FileName));
			XmlDocument d = new XmlDocument();
			d.PreserveWhitespace = true;
			d.Load(FileName);
			Load(d, Path.GetDirectoryName(FileName), LexLib.ExtractFileName(FileName));
		}

		/// <summary>
		/// Creates the object and the objects nested in it, which go into its Controls.
		/// </summary>
		private object CreateObject(DocumentWrapper doc, XmlElement e)
		{
			string cls = e.GetAttribute("class");
			Type t = null;
			foreach (string ns in m_Namespaces.Keys)
				if (t == null)
					t = ((Assembly)m_Namespaces[ns]).GetType(ns + "." + cls);
			if (t == null)
				throw new Exception(string.Format("Class {0} does not exist", cls));
			object o = Activator.CreateInstance(t);
			if (OnObjectCreate != null)
				OnObjectCreate(this, new ObjectCreateEventArgs(o));
			foreach (XmlAttribute a in e.Attributes)
				if (a.Name != "id" && a.Name != "class")
					Invoker.setAttribute(o, a.Name, a.Value);
			doc[e.GetAttribute("id")] = o;
			foreach (XmlNode n in e.ChildNodes)
				if (n.Name == "object")
					((IList)Invoker.getAttribute(o, "Controls", false)).Add(CreateObject(doc, (XmlElement)n));
			return o;
		}

		private void Execute(DocumentWrapper doc, XmlElement Instruction)
		{
			if (OnBeforeExecuteInstruction != null)
				OnBeforeExecuteInstruction(this, new ExecuteInstructionEventArgs(Instruction));
			m_Processor.Execute(this, doc, Instruction);
		}

		internal void CallMethod(DocumentWrapper doc, string Name)
		{
			XmlElement method = null;
			foreach (XmlElement m in doc.Document.GetElementsByTagName("method"))
				if (method == null && m.GetAttribute("name") == Name)
					method = m;
			if (method == null)
				throw new Exception(string.Format("Method {0} does not exist", Name));
			if (OnCallMethod != null)
				OnCallMethod(this, new CallMethodEventArgs(Name, method));
			foreach (XmlNode n in method.ChildNodes)
				if (n is XmlElement)
					Execute(doc, (XmlElement)n);
		}
	}
}
