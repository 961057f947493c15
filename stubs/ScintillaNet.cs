// Stand-in for the ScintillaNet editor control, which needs a Windows DLL: a plain multi-line
// text box with just the members QuickSharp calls. It has no syntax colouring, folding or
// visible white space; those settings are kept and not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace ScintillaNet
{
	public enum FoldFlag { LineAfterContracted = 16 }

	public enum SmartIndent { None, CPP }

	public enum WhiteSpaceMode { Invisible, VisibleAlways }

	public class Folding { public FoldFlag Flags; }

	public class Indentation { public SmartIndent SmartIndentType; public int TabWidth; }

	public class Margin { public int Width; }

	public class MarginCollection { public Margin Margin0 = new Margin(); public Margin Margin2 = new Margin(); }

	public class WhiteSpace { public WhiteSpaceMode Mode; }

	public class Line
	{
		public string Text;
		public int StartPosition;
		// Where the line's text ends, before its line break.
		public int EndPosition;
		public int VisibleLineNumber;
		public int SelectionStartPosition;
	}

	public class LineCollection : IEnumerable<Line>
	{
		private List<Line> lines = new List<Line>();

		// The line holding the caret.
		public Line Current;

		public LineCollection(Scintilla editor)
		{
			int start = 0;
			foreach (string part in editor.Text.Split('\n'))
			{
				Line line = new Line();
				line.Text = part.TrimEnd('\r');
				line.StartPosition = start;
				line.EndPosition = start + line.Text.Length;
				line.VisibleLineNumber = lines.Count;
				line.SelectionStartPosition = editor.SelectionStart;
				if (editor.SelectionStart >= start)
				{
					Current = line;
				}
				lines.Add(line);
				start += part.Length + 1;
			}
		}

		public IEnumerator<Line> GetEnumerator()
		{
			return lines.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return lines.GetEnumerator();
		}
	}

	public class Scintilla : TextBox, ISupportInitialize
	{
		public Folding Folding = new Folding();
		public Indentation Indentation = new Indentation();
		public bool IsBraceMatching;
		public MarginCollection Margins = new MarginCollection();
		public WhiteSpace WhiteSpace = new WhiteSpace();

		public Scintilla()
		{
			Multiline = true;
			AcceptsTab = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
		}

		/// <summary>
		/// The text's UTF-8 bytes followed by one zero byte.
		/// </summary>
		public byte[] RawText
		{
			get { return Encoding.UTF8.GetBytes(Text + "\0"); }
		}

		public new LineCollection Lines
		{
			get { return new LineCollection(this); }
		}

		// Any change of the text, typed or set, marks the buffer modified.
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Modified = true;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
