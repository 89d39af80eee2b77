using System;

namespace Quabemex.Eval
{
	/// <summary>
	/// Evaluates the expressions of the DVC preprocessor. Values are int, string and bool.
	///   literals:   12, 'text' or "text"
	///   variables:  !name (the name may hold '.'), value from pevVariableHandler
	///   arrays:     name[id] or name[id].column, value from pevArrayHandler; the column is
	///               "value" when none is given
	///   operators, lowest first: ||, &amp;&amp;, == !=, &lt; &gt; &lt;= &gt;=, + -, * / %, unary -, ( )
	/// '+' adds two ints and joins anything else as text. Comparisons compare two ints or two bools
	/// as values and anything else as text. The other arithmetic converts its operands to int.
	/// </summary>
	public class ExpressionEval : IExpression
	{
		private string fsExpression = "";
		private int fiPos;

		public event EventVariableHandler pevVariableHandler;
		public event EventArrayHandler pevArrayHandler;

		public string Expression
		{
			get
			{
				return fsExpression;
			}
			set
			{
				fsExpression = value;
			}
		}

		public object Evaluate()
		{
			// Resetting the position lets one instance evaluate again after Expression changes.
			fiPos = 0;
			object oResult = moOr();
			mSkipSpaces();
			// Leftover text fails. For example, "1 2" stops at position 2.
			if (fiPos < fsExpression.Length)
				mError("Unexpected text");
			return oResult;
		}

		private object moOr()
		{
			object oLeft = moAnd();
			while (mbTake("||"))
			{
				object oRight = moAnd();
				// Both sides are always evaluated, with no short circuit. A non-bool operand
				// throws InvalidCastException.
				oLeft = (bool)oLeft || (bool)oRight;
			}
			return oLeft;
		}

		private object moAnd()
		{
			object oLeft = moEquality();
			while (mbTake("&&"))
			{
				object oRight = moEquality();
				oLeft = (bool)oLeft && (bool)oRight;
			}
			return oLeft;
		}

		private object moEquality()
		{
			object oLeft = moRelation();
			while (true)
			{
				if (mbTake("=="))
					oLeft = miCompare(oLeft, moRelation()) == 0;
				else if (mbTake("!="))
					oLeft = miCompare(oLeft, moRelation()) != 0;
				else
					return oLeft;
			}
		}

		private object moRelation()
		{
			object oLeft = moAdditive();
			while (true)
			{
				// "<=" and ">=" are tried before "<" and ">" so the '=' is not left over as stray
				// text.
				if (mbTake("<="))
					oLeft = miCompare(oLeft, moAdditive()) <= 0;
				else if (mbTake(">="))
					oLeft = miCompare(oLeft, moAdditive()) >= 0;
				else if (mbTake("<"))
					oLeft = miCompare(oLeft, moAdditive()) < 0;
				else if (mbTake(">"))
					oLeft = miCompare(oLeft, moAdditive()) > 0;
				else
					return oLeft;
			}
		}

		private object moAdditive()
		{
			object oLeft = moMultiplicative();
			while (true)
			{
				if (mbTake("+"))
				{
					object oRight = moMultiplicative();
					// Left to right, 1 + 2 + 'a' gives "3a", while 'a' + 1 + 2 gives "a12".
					if (oLeft is int && oRight is int)
						oLeft = (int)oLeft + (int)oRight;
					else
						oLeft = oLeft.ToString() + oRight.ToString();
				}
				else if (mbTake("-"))
					oLeft = Convert.ToInt32(oLeft) - Convert.ToInt32(moMultiplicative());
				else
					return oLeft;
			}
		}

		private object moMultiplicative()
		{
			object oLeft = moUnary();
			while (true)
			{
				if (mbTake("*"))
					oLeft = Convert.ToInt32(oLeft) * Convert.ToInt32(moUnary());
				else if (mbTake("/"))
					oLeft = Convert.ToInt32(oLeft) / Convert.ToInt32(moUnary());
				else if (mbTake("%"))
					oLeft = Convert.ToInt32(oLeft) % Convert.ToInt32(moUnary());
				else
					return oLeft;
			}
		}

		private object moUnary()
		{
			// Recursion allows repeated signs. For example, "--3" gives 3.
			if (mbTake("-"))
				return -Convert.ToInt32(moUnary());
			return moPrimary();
		}

		private object moPrimary()
		{
			mSkipSpaces();
			if (fiPos >= fsExpression.Length)
				mError("Missing value");
			char c = fsExpression[fiPos];
			if (mbTake("("))
			{
				object oValue = moOr();
				if (!mbTake(")"))
					mError("Missing ')'");
				return oValue;
			}
			if (char.IsDigit(c))
			{
				int iStart = fiPos;
				while (fiPos < fsExpression.Length && char.IsDigit(fsExpression[fiPos]))
					fiPos++;
				// Literals are unsigned digits. Above 2147483647, Int32.Parse throws
				// OverflowException.
				return Int32.Parse(fsExpression.Substring(iStart, fiPos - iStart));
			}
			if (c == '\'' || c == '"')
			{
				// There is no escape. The text ends at the next quote of the same kind, so 'a"b'
				// keeps the double quote.
				int iEnd = fsExpression.IndexOf(c, fiPos + 1);
				if (iEnd == -1)
					mError("Missing end of text");
				string sText = fsExpression.Substring(fiPos + 1, iEnd - fiPos - 1);
				fiPos = iEnd + 1;
				return sText;
			}
			if (mbTake("!"))
			{
				CVariableEventArgs oVar = new CVariableEventArgs(msName());
				if (pevVariableHandler == null)
					mError("No variables");
				pevVariableHandler(this, oVar);
				return oVar.poValue;
			}
			// Any other name must be an array. Because names may hold '.', "a.b[1]" asks array
			// "a.b".
			string sArray = msName();
			if (!mbTake("["))
				mError(String.Format("Unknown name [{0}]", sArray));
			// The id is a full expression passed as text. For example, t[1+1] asks id "2".
			string sId = moOr().ToString();
			if (!mbTake("]"))
				mError("Missing ']'");
			string sColumn = "value";
			if (mbTake("."))
				sColumn = msName();
			CArrayEventArgs oItem = new CArrayEventArgs(sArray, sId, sColumn);
			if (pevArrayHandler == null)
				mError("No arrays");
			pevArrayHandler(this, oItem);
			return oItem.poValue;
		}

		private static int miCompare(object oLeft, object oRight)
		{
			if (oLeft is int && oRight is int)
				return ((int)oLeft).CompareTo((int)oRight);
			if (oLeft is bool && oRight is bool)
				return ((bool)oLeft).CompareTo((bool)oRight);
			// Ordinal text order, so 10 against '9' compares "10" and "9" and finds 10 smaller.
			return String.CompareOrdinal(oLeft.ToString(), oRight.ToString());
		}

		/// <summary>
		/// A name of letters, digits, '_' and '.'.
		/// </summary>
		private string msName()
		{
			mSkipSpaces();
			int iStart = fiPos;
			while (fiPos < fsExpression.Length && (char.IsLetterOrDigit(fsExpression[fiPos]) || fsExpression[fiPos] == '_' || fsExpression[fiPos] == '.'))
				fiPos++;
			if (fiPos == iStart)
				mError("Missing name");
			return fsExpression.Substring(iStart, fiPos - iStart);
		}

		private bool mbTake(string sToken)
		{
			mSkipSpaces();
			// Matches only the exact token at fiPos. Fewer remaining characters than the token
			// never match.
			if (String.CompareOrdinal(fsExpression, fiPos, sToken, 0, sToken.Length) != 0)
				return false;
			fiPos += sToken.Length;
			return true;
		}

		private void mSkipSpaces()
		{
			while (fiPos < fsExpression.Length && char.IsWhiteSpace(fsExpression[fiPos]))
				fiPos++;
		}

		private void mError(string sMessage)
		{
			// The position is zero-based and points after the last text consumed.
			throw new Exception(String.Format("{0} at position {1} in [{2}]", sMessage, fiPos, fsExpression));
		}
	}
}
