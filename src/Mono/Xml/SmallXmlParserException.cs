using System;
using System.Xml;

namespace Mono.Xml
{
	internal class SmallXmlParserException : SystemException
	{
		int line;
		int column;

		/// <summary>
		/// The message gets the position appended as "At (line,column)"; Line and Column keep the
		/// raw numbers.
		/// </summary>
		public SmallXmlParserException (string msg, int line, int column) : base (String.Format ("{0}. At ({1},{2})", msg, line, column))
		{
			this.line = line;
			this.column = column;
		}

		public int Line {
			get { return line; }
		}

		public int Column {
			get { return column; }
		}
	}
}
