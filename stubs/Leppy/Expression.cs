// Stand-in for the Leppy script engine (Caldarix.Leppy): the expression evaluator.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Caldarix.Leppy.Expression
{
	public class ValueObject
	{
		private object m_Value;

		internal ValueObject(object Value)
		{
			m_Value = Value;
		}

		internal object Value
		{
			get { return m_Value; }
		}

		internal double ToNumber()
		{
			return Convert.ToDouble(m_Value, CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return Convert.ToString(m_Value, CultureInfo.InvariantCulture);
		}
	}

	public interface IFunction
	{
		int Operands { get; }
		string Description { get; }
	}

	internal delegate object FunctionBody(ValueObject[] Args);

	internal class Function : IFunction
	{
		private int m_Operands;
		private string m_Description;
		private FunctionBody m_Body;

		public Function(int Operands, string Description, FunctionBody Body)
		{
			m_Operands = Operands;
			m_Description = Description;
			m_Body = Body;
		}

		public int Operands
		{
			get { return m_Operands; }
		}

		public string Description
		{
			get { return m_Description; }
		}

		public ValueObject Invoke(string Name, ValueObject[] Args)
		{
			if (Args.Length != m_Operands)
				throw new Exception(string.Format("Function {0} takes {1} operands, {2} given", Name, m_Operands, Args.Length));
			return new ValueObject(m_Body(Args));
		}
	}

	/// <summary>
	/// Evaluates name(arg, ...) with nested calls, numbers and quoted strings.
	/// </summary>
	public class Evaluator
	{
		private StrObjDictionary m_Functions;
		private string m_Text;
		private int m_Pos;

		internal Evaluator()
		{
			m_Functions = new StrObjDictionary();
			m_Functions["add"] = new Function(2, "Adds two numbers", delegate(ValueObject[] a) { return a[0].ToNumber() + a[1].ToNumber(); });
			m_Functions["sub"] = new Function(2, "Subtracts the second number from the first", delegate(ValueObject[] a) { return a[0].ToNumber() - a[1].ToNumber(); });
			m_Functions["mul"] = new Function(2, "Multiplies two numbers", delegate(ValueObject[] a) { return a[0].ToNumber() * a[1].ToNumber(); });
			m_Functions["div"] = new Function(2, "Divides the first number by the second", delegate(ValueObject[] a) { return a[0].ToNumber() / a[1].ToNumber(); });
			m_Functions["concat"] = new Function(2, "Joins two values as text", delegate(ValueObject[] a) { return a[0].ToString() + a[1].ToString(); });
		}

		public StrObjDictionary Functions
		{
			get { return m_Functions; }
		}

		internal ValueObject Evaluate(string Text)
		{
			m_Text = Text;
			m_Pos = 0;
			ValueObject v = ParseValue();
			if (Peek() != '\0')
				throw SyntaxError();
			return v;
		}

		/// <summary>
		/// Skips white space and returns the next character, '\0' at the end.
		/// </summary>
		private char Peek()
		{
			while (m_Pos < m_Text.Length && Char.IsWhiteSpace(m_Text[m_Pos]))
				m_Pos++;
			return m_Pos < m_Text.Length ? m_Text[m_Pos] : '\0';
		}

		private Exception SyntaxError()
		{
			if (m_Pos >= m_Text.Length)
				return new Exception("Syntax error: unexpected end of expression");
			return new Exception(string.Format("Syntax error: unexpected '{0}' at position {1}", m_Text[m_Pos], m_Pos));
		}

		private ValueObject ParseValue()
		{
			char c = Peek();
			int start = m_Pos;
			if (c == '\'' || c == '"')
			{
				int end = m_Text.IndexOf(c, start + 1);
				if (end < 0)
					throw new Exception("Syntax error: unterminated string");
				m_Pos = end + 1;
				return new ValueObject(m_Text.Substring(start + 1, end - start - 1));
			}
			if (Char.IsDigit(c))
			{
				while (m_Pos < m_Text.Length && (Char.IsDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '.'))
					m_Pos++;
				return new ValueObject(double.Parse(m_Text.Substring(start, m_Pos - start), CultureInfo.InvariantCulture));
			}
			while (m_Pos < m_Text.Length && Char.IsLetterOrDigit(m_Text[m_Pos]))
				m_Pos++;
			if (m_Pos == start)
				throw SyntaxError();
			string name = m_Text.Substring(start, m_Pos - start);
			Function f = m_Functions[name] as Function;
			if (f == null)
				throw new Exception(string.Format("Unknown function {0}", name));
			if (Peek() != '(')
				throw SyntaxError();
			m_Pos++;
			List<ValueObject> args = new List<ValueObject>();
			if (Peek() == ')')
				m_Pos++;
			else
				for (;;)
				{
					args.Add(ParseValue());
					c = Peek();
					if (c != ',' && c != ')')
						throw SyntaxError();
					m_Pos++;
					if (c == ')')
						break;
				}
			return f.Invoke(name, args.ToArray());
		}
	}
}
