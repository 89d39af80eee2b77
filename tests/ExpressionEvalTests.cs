/*
 * Checks that ExpressionEval handles arithmetic, string joins, comparisons, logic and array
 * lookups, and that it throws on unfinished or unknown text. A name written with ! is read through
 * the variable event, and name[...] goes to the array event.
 */
using System;
using System.Collections;
using Quabemex.Eval;
using Xunit;

namespace Tests
{
	public class ExpressionEvalTests
	{
		private static object moEval(string sExpression)
		{
			Hashtable oVars = new Hashtable();
			oVars["max_items"] = 5;
			oVars["debug"] = true;
			oVars["rtypename"] = "ds1603";
			oVars["System.Brand"] = "brand";
			ExpressionEval oEval = new ExpressionEval();
			// Variables are taken from the table; a name not in the table gives null.
			oEval.pevVariableHandler += delegate(object o, CVariableEventArgs e) { e.poValue = oVars[e.psName]; };
			// The array handler echoes array/id/member, so each test sees exactly which id and
			// member the parser passed on.
			oEval.pevArrayHandler += delegate(object o, CArrayEventArgs e) { e.poValue = e.psArrayName + "/" + e.psId + "/" + e.psName; };
			oEval.Expression = sExpression;
			return oEval.Evaluate();
		}

		[Fact]
		public void EvaluatesThePreprocessorsExpressionKinds()
		{
			Assert.Equal(4, moEval("!max_items-1"));
			// Precedence at work: 4-1=3, 3*3=9, 9%5=4, and 2+4=6.
			Assert.Equal(6, moEval("2 + 3*(4-1) % 5"));
			Assert.Equal(-2, moEval("-!max_items / 2"));
			Assert.Equal("r5", moEval("'r' + !max_items"));
			Assert.Equal("brand-x", moEval("!System.Brand + \"-x\""));
			Assert.Equal(false, moEval("2<2"));
			Assert.Equal(true, moEval("!max_items >= 5 && !debug"));
			Assert.Equal(true, moEval("!rtypename == 'ds1603' || 1 > 2"));
			Assert.Equal(true, moEval("!rtypename != 'ds1603l1'"));
			Assert.Equal("rtypes/ds1603/rtype", moEval("rtypes[!rtypename].rtype"));
			// A bare lookup with no member reaches the handler with the member value, and the id
			// 5+1 is worked out first.
			Assert.Equal("rtypes/6/value", moEval("rtypes[!max_items+1]"));
		}

		[Fact]
		public void RejectsIncompleteOrUnknownText()
		{
			Assert.Throws<Exception>(() => moEval("1 +"));
			Assert.Throws<Exception>(() => moEval("2 3"));
			Assert.Throws<Exception>(() => moEval("rtypes"));
			Assert.Throws<Exception>(() => moEval("(1"));
		}
	}
}
