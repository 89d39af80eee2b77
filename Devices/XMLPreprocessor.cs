/*
 * Turns a DVC document into a new XmlDocument by splicing in include files, then running the
 * underscore commands while copying every other node with its "[%...%]" expressions evaluated.
 * goGetXml creates one shared instance on first use and resets the include guard. moLoad loads the
 * text and calls mReplaceInclude, and gPreprocess clears the per-document state before mPreprocess
 * walks the tree recursively. Variables, procedures, arrays and the call stack live in instance
 * fields shared by every command, and the expression evaluator calls back into mVariableHandler
 * and mArrayHandler to read them. Every failure goes through mDumpException, which always throws
 * CPreprocessorException with the node path and call stack.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Text;
using Quabemex;
using Quabemex.Eval;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Item of the preprocessor's variable stack
	/// </summary>
	public class CVariableStackItem
	{
		/// <summary>
		/// Several entries may share a name at different levels; lookups scan from the top of the
		/// stack, so the latest one shadows the rest.
		/// </summary>
		public string psVar;
		/// <summary>
		/// Boxed string, int or bool, as made by moGetValue or pushed by the loop commands, or null
		/// for a string variable declared without a value.
		/// </summary>
		public object poValue;
		/// <summary>
		/// Value of fiLevel when pushed; mPushVar rejects a name repeated at one level, and
		/// mPopLevelVariables removes a whole level when a _call_ ends.
		/// </summary>
		public int piLevel;
		/// <summary>
		/// _setvar_ converts its new text through moGetValue with this type, so a variable keeps
		/// the type it was declared with.
		/// </summary>
		public CXMLPreprocessor.CVariableType pvtType;
		public CVariableStackItem ( string sVar, object oValue, int iLevel, CXMLPreprocessor.CVariableType vType)
		{
			psVar = sVar;
			poValue = oValue;
			piLevel = iLevel;
			pvtType = vType;
		}
	}
	/// <summary>
	/// Preprocessor for DVC files loaded by Application
	/// Expands the commands in order as they are written in the config file (DVC).
	/// Available commands are described with elements starting with underscore.
	/// - _var_: defines the variable for the current body and sub-bodies. 
	///			Attributes: name, type, value.
	///			Types: string, bool, int.
	///			Allowed values in variable must into type. 
	///			Evaluation in value is allowed.
	///			Variable name must be unique in the actual body.
	///		E.g.:
	///		<_var_ name="v1" type="int" value="10" />
	///		<_var_ name="v2" type="string" value="[%!v1%]" />
	/// - _setvar_: reassigns the value of a variable. 
	///			Attributes: name, value
	///			Allowed values into value: evaluation and var function.
	/// - _exception_: called to throw new exception with text inserted in value attribute.
	/// - _debug_: writes into the log file the value attribute.
	/// - _for_: loop from a initial value to the value specified as done, with optional step
	///     			The sub-expressions are repeated for each step.
	///			Attributes: var, init, done, step
	///			<_for_ var="i" init="0" done="[%!max_items-1%]" step="1">
	/// - _if_: if the conditional expression evaluates to true, then expands 'then' element,
	///			otherwise expands the 'else' element.
	///			Attributes: condition
	///			Elements: then, else
	///			<_if_ condition="[%2&lt;2%]">
	///				<then></then>
	///				<else></else>
	///			</_if_>
	/// - _switch_: evaluates the expression and compare with the value attribute into case elements.
	///			Attributes: expression
	///		    Elements: case with attribute value; default
	/// - _array_: declares an array with given values.
	///		Every item must have a unique id.
	///		<_array_ name="rtypes">
	///			<items>
	///				<item id="ds1603" rtype="DSM82-MR10/B" />
	///				<item id="ds1603l1" rtype="DSM82-MR10L1/B" />
	///			</items>
	///		</_array_>
	/// - _forarray_: gets each item of given array.
	///			Attributes: arrayname, var
	///			var: variable used to access attribute from item of array.
	///			The sub-expressions are repeated for each item in the array.
	///		<_forarray_ arrayname="rtypes" var="rtypename">
	///			<item id="[%!rtypename%]">
	///			</item>
	///		</_forarray_>
	/// - procedure: declares a procedure (macros) inside _procedures_
	///			Attributes: id
	///			Elements: body; arguments
	/// - _call_: Calls given procedure and assigns the given variables to
	///			procedure's arguments	
	///			Attributes: id
	///			Attributes with given values to arguments of the called procedure.
	/// - _procedures_: declares one or more procedures to be used in a program
	/// </summary>
	public class CXMLPreprocessor
	{
		/// <summary>
		/// vtUnknown is the type a _call_ argument starts with before a matching argument
		/// definition sets it; moGetValue rejects it.
		/// </summary>
		public enum CVariableType
		{
			vtstring,
			vtint,
			vtbool,
			vtUnknown
		}

		private const string csIncludeTag = "include";
		private const string csIncludeFileTag = "file";
		/// <summary>
		/// These three formats are static but not const because mLocalize overwrites them with
		/// localized text.
		/// </summary>
		private static string fsIncludeNoFile = "Missing or empty file attribute in <include> element inside [{0}]!";
		private static string fsIncludeNotExist = "The specified include file [{0}] inside [{1}] doesn't exist!";
		private static string fsIncludeRecursive = "Attempt of recursive loading of include file [{0}] inside [{1}]!";

		/// <summary>
		/// Paths of include files currently being spliced in; recreated on every goGetXml call and
		/// used by mReplaceInclude to spot a file that includes itself, directly or through others.
		/// </summary>
		private static SortedList faoGuard;
		/// <summary>
		/// Stack of CVariableStackItem; apart from mInit, only _for_, _forarray_ and the end of a
		/// _call_ remove entries.
		/// </summary>
		private ArrayList foVariableStack = new ArrayList();
		private ExpressionEval foEvaluator = null;
		/// <summary>
		/// Procedure id mapped to its procedure node, filled when a _procedures_ element is
		/// reached, so a _call_ only sees procedures declared earlier in document order.
		/// </summary>
		private SortedList foProcedureList = new SortedList();
		/// <summary>
		/// Array name mapped to its _array_ node; one namespace for the whole document with no
		/// levels, and items are read on demand rather than copied.
		/// </summary>
		private SortedList foArrayList = new SortedList();
		/// <summary>
		/// Text entries of the form procedure(arg = [value],...) added and removed around each
		/// procedure body; mDumpException lists them in error messages.
		/// </summary>
		private ArrayList foCallStack = new ArrayList();
		/// <summary>
		/// Node whose command is running; errors raised without a node, or with a null one, report
		/// this node.
		/// </summary>
		private XmlNode foCurrentCmdNode;
        private string fsDebugPath;
	    private bool fbDumpPartialXml;
		/// <summary>
		/// Static, so after the first _debug_ creates the log, later messages from every load in
		/// the process are appended to that same file.
		/// </summary>
		private static string fsDebugFile = null;
        /// <summary>
        /// Procedure call depth: 0 at top level, raised by one for each nested _call_.
        /// </summary>
        private int fiLevel = 0;
        /// <summary>
        /// Created by the first goGetXml call; later calls reuse it and ignore their own path and
        /// dump flag.
        /// </summary>
        private static CXMLPreprocessor foInstance = null;
        private static bool fbDisableLocalizer = false;

		/// <summary>
		/// Read only when goGetXml creates the shared instance, so it must be set before the first
		/// load to keep mLocalize from being registered.
		/// </summary>
		public static bool pbDisableLocalizer
		{
			get
			{
				return fbDisableLocalizer;
			}
			set
			{
				fbDisableLocalizer = value;
			}
		}

		/// <summary>
		/// Returns the live stack itself, so callers see, and can change, the current variables.
		/// </summary>
		public ArrayList poVariables
		{
			get
			{
				return foVariableStack;
			}
		}

		/// <summary>
		/// Hooks the evaluator's variable and array lookups to this instance, so "[%...%]"
		/// expressions read the same stack and arrays that the commands change.
		/// </summary>
		public CXMLPreprocessor(string sDebugPath, bool bDumpPartialXml)
		{
			fsDebugPath = sDebugPath;
			fbDumpPartialXml = bDumpPartialXml;
			foEvaluator = new ExpressionEval();
			foEvaluator.pevArrayHandler += new EventArrayHandler(mArrayHandler);
			foEvaluator.pevVariableHandler += new  EventVariableHandler(mVariableHandler);
		}
		/// <summary>
		/// Answers an array cell lookup from the evaluator. It finds the _array_ node by name,
		/// checks that the requested column is declared on its attributes child or is value, then
		/// returns that attribute of the first item whose id matches. With the rtypes array from
		/// the class summary, which has no attributes child, only the column value passes the
		/// check, and asking for rtype raises Undefined column.
		/// </summary>
		private void mArrayHandler(object sender, CArrayEventArgs e)
		{
			XmlNode oArrayNode = (XmlNode)foArrayList[e.psArrayName];
			// mDumpException throws, so a missing array stops here; given the null node, it
			// reports the current command instead.
			if (oArrayNode == null)
				mDumpException(oArrayNode, String.Format("Array [{0}] is not defined.", e.psArrayName));
			XmlNode oAttributes = oArrayNode["attributes"];
			bool bAttributeExists = true;
			string sDefaultValue = "";
			if (oAttributes != null)
			{
				if (oAttributes.Attributes[e.psName] != null)
					sDefaultValue = oAttributes.Attributes[e.psName].Value;
				else
					if (e.psName != "value")
					bAttributeExists = false;
			}
			else
				if (e.psName != "value")
				bAttributeExists = false;
			if (!bAttributeExists)
				mDumpException(oArrayNode, String.Format("Undefined column [{0}] for array [{1}], maybe define 'attributes' node", e.psName, e.psArrayName));
			XmlNode oItems = oArrayNode["items"];
			if (oItems == null)
				mRequiredValue(oArrayNode, String.Format("element items not found for array [{0}]", e.psArrayName));
			// Items are compared by id in document order and the first match wins; _array_ has
			// already rejected duplicate ids.
			foreach (XmlNode oItem in oItems.ChildNodes)
			{
				string sId = Lib.gsXmlAttr(oItem, "id");
				if (sId != e.psId)
					continue;
				e.poValue = Lib.gsXmlAttr(oItem, e.psName);
				return;
			}
			// Reached only when no item carries the requested id.
			mDumpException(oArrayNode, String.Format("Item id=[{0}] not found in array [{1}]", e.psId, e.psArrayName));
		}
		/// <summary>
		/// System.Brand is answered from the application object before the stack is searched, so
		/// expressions never read a variable of that name; any other name must be defined or the
		/// lookup throws.
		/// </summary>
		private void mVariableHandler( object sender, CVariableEventArgs e)
		{
			if (e.psName == "System.Brand")
				e.poValue = CApplication.poApp.psBrand;
			else
				e.poValue = moPeekVar(e.psName);
		}

		/// <summary>
		/// Writes the document as UTF-8 with two-space indentation, creating or overwriting the
		/// file; moLoad uses it to dump the partial output after a failure.
		/// </summary>
		public static void gSaveXmlToFile(XmlDocument oDoc, string sFile)
		{
			FileStream oFile = new FileStream(sFile, FileMode.Create);
			XmlTextWriter oWriter = new XmlTextWriter(oFile, Encoding.UTF8);
			oWriter.Formatting = Formatting.Indented;
			oWriter.Indentation = 2;
			oDoc.WriteTo(oWriter);
			oWriter.Close();
			oFile.Close();
		}

		/// <summary>
		/// Entry point for loading a DVC file. The first call registers mLocalize, unless
		/// pbDisableLocalizer is set, and creates the shared instance. Every call gets a fresh
		/// include guard and a new output document.
		/// </summary>
		public static XmlDocument goGetXml(string sDVCFile, string sPath, bool bDumpPartialXml)
		{
            if (foInstance == null)
            {
                if (!fbDisableLocalizer)
                    Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
                foInstance = new CXMLPreprocessor(sPath, bDumpPartialXml);
            }
			faoGuard = new SortedList();
			return foInstance.moLoad(sDVCFile);
		}

		/// <summary>
		/// Parses with no XmlResolver, so external resources are not fetched, and splices in
		/// include files before preprocessing, so included content can use commands and procedures
		/// like the main file.
		/// </summary>
		protected XmlDocument moLoad(string sFileName)
		{
			string sText = Briritor.Data.ZipHandler.gsLoadZipFile(sFileName);
			XmlDocument oXml = new XmlDocument();
			oXml.XmlResolver = null;
			oXml.LoadXml(sText);
			mReplaceInclude(oXml.DocumentElement);
			XmlDocument oNewDocument = null;
			try
			{
				gPreprocess(oXml.DocumentElement, out oNewDocument);
			}
			catch
			{
				// oNewDocument is an out argument that gPreprocess sets before anything can throw,
				// so the dump holds everything emitted up to the error; it is written next to the
				// source with the extension partial.
				if (fbDumpPartialXml)
					gSaveXmlToFile(oNewDocument, Path.ChangeExtension(sFileName, "partial"));
				// A bare throw rethrows the original exception with its stack trace.
				throw;
			}
			return oNewDocument;
		}
		/// <summary>
		/// Replaces every include element under oRootNode, at any depth, with the children of the
		/// named file's root. Include nodes are collected first and handled after the loop, because
		/// changing ChildNodes while enumerating it would break the enumeration.
		/// </summary>
		private void mReplaceInclude(XmlNode oRootNode)
		{
			ArrayList oIncludes = new ArrayList();
			foreach (XmlNode oNode in oRootNode.ChildNodes)
				if (oNode.Name == csIncludeTag)
					oIncludes.Add(oNode);
				else
					mReplaceInclude(oNode);
			while (oIncludes.Count > 0)
			{
				XmlNode oInclude = oIncludes[0] as XmlNode;
				string sIncludeFile = Lib.gsXmlAttr(oInclude, csIncludeFileTag);
				if (sIncludeFile == null || sIncludeFile == "")
					throw new Exception(String.Format(fsIncludeNoFile, oRootNode.Name));
				// The file attribute is taken relative to the INC folder under the executable
				// path, so file="a.xml" becomes psExePath + "INC\a.xml".
				sIncludeFile = CInstallationDir.psExePath + "INC\\" + sIncludeFile;
				if (!File.Exists(sIncludeFile))
					throw new Exception(String.Format(fsIncludeNotExist, sIncludeFile, oRootNode.Name));
				// The path is removed again once spliced, so the same file may be included twice
				// side by side, but not from inside itself.
				if (faoGuard.IndexOfKey(sIncludeFile) != -1)
					throw new Exception(String.Format(fsIncludeRecursive, sIncludeFile, oRootNode.Name));
				faoGuard.Add(sIncludeFile, null);
				// The included file is inserted raw, with its own includes replaced, before the
				// include element and in its original order; it is preprocessed with this file.
				XmlDocument oNewXml = new XmlDocument();
				oNewXml.XmlResolver = null;
				oNewXml.LoadXml(Briritor.Data.ZipHandler.gsLoadZipFile(sIncludeFile));
				// Nested includes are resolved inside the loaded document first, with this path
				// still in the guard.
				mReplaceInclude(oNewXml.DocumentElement);
				if (oNewXml.DocumentElement.ChildNodes.Count > 0)
				{
					foreach (XmlNode oIncludeNode in oNewXml.DocumentElement.ChildNodes)
						oRootNode.InsertBefore(oRootNode.OwnerDocument.ImportNode(oIncludeNode, true), oInclude);
				}
				faoGuard.Remove(sIncludeFile);
				// The include element is removed only after its content has been inserted in front
				// of it, which keeps the position.
				oRootNode.RemoveChild(oInclude);
				oIncludes.Remove(oInclude);
			}
		}

		/// <summary>
		/// Registered with the Localizer in goGetXml; replaces the three include error formats with
		/// what Localizer.gsText returns for them, passing the current text along.
		/// </summary>
		private static void mLocalize()
		{
			fsIncludeNoFile = Briritor.Data.Localizer.gsText(1000, 192, fsIncludeNoFile);
			fsIncludeNotExist = Briritor.Data.Localizer.gsText(1000, 193, fsIncludeNotExist);
			fsIncludeRecursive = Briritor.Data.Localizer.gsText(1000, 194, fsIncludeRecursive);
		}
		/// <summary>
		/// Returns an expression result as text: booleans become "1" or "0", the text that
		/// moGetValue reads back as bool and that _switch_ case values are compared against.
		/// </summary>
		private string msEvaluate(string sExpression)
		{
			Object oResult = moEvaluate(sExpression);
			if (oResult is System.Boolean)
				return ((bool)oResult)?"1":"0";
			else
				return oResult.ToString();
		}

		/// <summary>
		/// Evaluates one expression without markers. An expression of exactly var(name), where the
		/// first ')' is the last character, returns the variable's stored object without the
		/// evaluator; for var(v1) with v1 an int 10, that is the boxed int 10. If the name is
		/// undefined, its value is null, or text follows the ')', the whole text goes to
		/// ExpressionEval instead.
		/// </summary>
		private object moEvaluate(string sExpression)
		{
			// mRequiredValue throws, so null or empty input never reaches Trim.
			if (sExpression == null || sExpression == "")
				mRequiredValue(foCurrentCmdNode, "Empty expression to evaluate!");
			sExpression = sExpression.Trim();
			if (sExpression.StartsWith("var("))
			{
				string sVarFunction = sExpression.Substring("var(".Length);
				int iParenthesis = sVarFunction.IndexOf(')');
				if (iParenthesis == sVarFunction.Length-1)
				{
					sVarFunction = sVarFunction.Substring(0, iParenthesis);
					Object oValue = moPeekVar(sVarFunction, true);
					if (oValue != null)
						return oValue;
				}
			}
			foEvaluator.Expression = sExpression;
			return foEvaluator.Evaluate();
		}

		/// <summary>
		/// Replaces each "[%expression%]" in sText with msEvaluate's text and keeps the text around
		/// it; text without "[%" comes back unchanged, and null stays null. For "n[%e1%]m[%e2%]"
		/// the result is "n", the value of e1, "m", then the value of e2.
		/// </summary>
		private string msParseEvaluate(string sText)
		{
			if (sText == null)
				return null;
			int i = sText.IndexOf("[%");
			if (i == -1)
				return sText;
			try
			{
				int iLastEndPos = 0, j;
				string sValue = "";
				// The body adds the literal text before each "[%"; the loop header moves past the
				// "%]" just handled.
				for ( ; i != -1; iLastEndPos = j+2, i = sText.IndexOf("[%", iLastEndPos))
				{
					// A "[%" with no closing "%]" leaves j at -1, so the next Substring throws and
					// the catch reports it.
					j = sText.IndexOf("%]", i);
					sValue += sText.Substring(iLastEndPos, i - iLastEndPos);
					string sExpression = sText.Substring(i+2, j - i - 2);
					string sResult = msEvaluate(sExpression);
					sValue += sResult;
				}
				// Appends the literal text after the last "%]".
				sValue += sText.Substring(iLastEndPos);
				return sValue;
			}
			catch (Exception e)
			{
				// Every failure, including a CPreprocessorException from an undefined variable, is
				// rethrown with the whole source text in front of its message.
				throw new CPreprocessorException(String.Format("Error in evaluate {0}, {1}", sText, e.Message));
			}
		}
		/// <summary>
		/// Appends one node to oNewRoot and returns the copy; an element is recreated without its
		/// children, which mPreprocess then expands into the returned node.
		/// </summary>
		private XmlNode moCopyNode(XmlNode oNode, XmlNode oNewRoot)
		{
			XmlNode oNewNode = null;
			// Element names and attribute values may contain "[%...%]" too; other nodes such as
			// text are copied unchanged.
			if (oNode is XmlElement)
			{
				oNewNode = Lib.goAppendNewElement(oNewRoot, msParseEvaluate(oNode.Name));
				foreach (XmlAttribute oAttr in oNode.Attributes)
					Lib.gSetNodeAttr(oNewNode, oAttr.Name, msParseEvaluate(oAttr.Value));
			}
			else
				oNewNode = oNewRoot.AppendChild(oNewRoot.OwnerDocument.ImportNode(oNode, true));
			return oNewNode;
		}
        /// <summary>
        /// Always throws, like mDumpException, with "Required value:" in front of the message.
        /// </summary>
        private void mRequiredValue(XmlNode oNode, string sInfo)
        { mDumpException(oNode, "Required value:\r\n" + sInfo); }

		/// <summary>
		/// Pushes at the current call level.
		/// </summary>
		private void mPushVar(string sVar, Object oValue, CVariableType vType)
		{
			mPushVar(sVar, oValue, fiLevel, vType);
		}

		/// <summary>
		/// A name may be pushed again at another level, where it shadows the older entry, but a
		/// second push at the same level throws. So two nested loops using one variable name in the
		/// same call level fail, as does a _var_ repeated in a loop body.
		/// </summary>
		private void mPushVar(string sVar, Object oValue, int iLevel, CVariableType vType)
		{
			foreach (CVariableStackItem oItem in foVariableStack)
				if (oItem.psVar == sVar && oItem.piLevel == iLevel)
				mDumpException(foCurrentCmdNode, String.Format("Variable {0} already defined in this visibility.", sVar));
			foVariableStack.Add(new CVariableStackItem(sVar, oValue, iLevel, vType));
		}
		
		/// <summary>
		/// Searches from the top, so the latest definition wins; iStack receives the index of the
		/// hit, or -1 when there is none. Without bSilent a miss throws through mDumpException;
		/// with it, the result is null.
		/// </summary>
		private CVariableStackItem moGetTopVariable(string sVar, out int iStack, bool bSilent)
		{
			for (iStack = foVariableStack.Count-1; iStack >= 0; iStack--)
			{
				CVariableStackItem oItem = (CVariableStackItem)foVariableStack[iStack];
				if (oItem.psVar == sVar)
					return oItem;
			}
			if (!bSilent)
			{
				mDumpException(foCurrentCmdNode, String.Format("Variable [{0}] is not defined.", sVar));
				return null;
			}
			else
				return null;
		}

		/// <summary>
		/// Throwing lookup, used by the evaluator's variable handler.
		/// </summary>
		private object moPeekVar(string sVar)
		{
			int i;
			CVariableStackItem oItem = moGetTopVariable(sVar, out i, false);
			return oItem.poValue;
		}
		
		/// <summary>
		/// Silent lookup: null means undefined, but also a defined variable whose value is null,
		/// such as a string _var_ without a value.
		/// </summary>
		private object moPeekVar(string sVar, bool bSilent)
		{
			int i;
			CVariableStackItem oItem = moGetTopVariable(sVar, out i, bSilent);
			if (oItem == null)
				return null;
			return oItem.poValue;
		}
		
		/// <summary>
		/// Removes the topmost entry with this name, which the loop commands use to drop their
		/// variable after each pass; an undefined name throws.
		/// </summary>
		private object moPopVar(string sVar)
		{
			int i;
			CVariableStackItem oItem = moGetTopVariable(sVar, out i, false);
			foVariableStack.RemoveAt(i);
			return oItem.poValue;
		}
		/// <summary>
		/// Builds the error text from the node path, up to the first 200 characters of its XML and
		/// the procedure call stack, then always throws CPreprocessorException. The path follows
		/// parent links up to the document, so a _for_ inside a devices root prints
		/// "#document-&gt;devices-&gt;_for_-&gt;".
		/// </summary>
		private void mDumpException(XmlNode oNode, string sMessage)
		{
			if (oNode == null)
				oNode = foCurrentCmdNode;			
			string sStructureDump = "";
			if (oNode != null)
			{
				string sContent = "";
				if (oNode.OuterXml.Length > 0)
					sContent = "\r\nIn xml:\r\n" + oNode.OuterXml.Substring(0, (oNode.OuterXml.Length < 200)? oNode.OuterXml.Length:200);
				for (; oNode != null; oNode = oNode.ParentNode)
					sStructureDump = oNode.Name + "->" + sStructureDump;
				sStructureDump = "Structure:\r\n" + sStructureDump;	
				sStructureDump += sContent;
			}
			sStructureDump += "\r\nCallStack:\r\n";
			foreach (string sCall in foCallStack)
				sStructureDump += String.Format("     {0}\r\n", sCall);
			throw new CPreprocessorException(sMessage + "\r\n" + sStructureDump);
		}
		/// <summary>
		/// Maps the exact, case-sensitive names string, int and bool; anything else throws, so the
		/// final return is never reached.
		/// </summary>
		private CVariableType mvType(string sType)
		{
			if (sType == "string")
				return CVariableType.vtstring;
			if (sType == "int")
				return CVariableType.vtint;
			if (sType == "bool")
				return CVariableType.vtbool;
			mDumpException(null, String.Format("Unknown variable type [{0}]", sType));
			return CVariableType.vtstring;
		}
		/// <summary>
		/// Converts text to a variable's type. Strings stay as given; int uses Int32.Parse and
		/// turns a missing or unparsable value into a preprocessor error; bool is true only for
		/// exactly "1". So "true" becomes false, while the "1" that msEvaluate makes from a true
		/// result becomes true.
		/// </summary>
		private Object moGetValue(string sValue, CVariableType vType)
		{
			Object oValue = null;
			if (vType == CVariableType.vtstring)
				oValue = sValue;
			else
				if (vType == CVariableType.vtint)
			{
				try
				{
					oValue = Int32.Parse(sValue);
				}
				catch
				{
					mDumpException(null, String.Format("Can't convert value [{0}] to int!", sValue));
				}
			}
			else
				if (vType == CVariableType.vtbool)
				oValue = sValue == "1"? true : false;
			else
				mDumpException(null, String.Format("Unknown variable type [{0}]", vType));
			return oValue;
		}
		/// <summary>
		/// Runs or copies each node of oRootNodes in order, writing output under oNewRoot. Commands
		/// emit no node of their own: loops, branches, calls and switches expand their chosen
		/// children into the same oNewRoot, while any other node is copied and its children are
		/// expanded into the copy. XML comments are dropped.
		/// </summary>
		private void mPreprocess(XmlNodeList oRootNodes, XmlNode oNewRoot)
		{
			foreach (XmlNode oCurrentCmdNode in oRootNodes)
			{
				if (oCurrentCmdNode is XmlComment)
					continue;
				// Kept in a field so that errors raised deeper, and by the evaluator callbacks,
				// can name the node being processed.
				foCurrentCmdNode = oCurrentCmdNode;
				XmlNode oNode = null;
				switch (oCurrentCmdNode.Name)
				{
					case "_for_":
						oNode = oNewRoot;
						string sVar = Lib.gsXmlAttr(oCurrentCmdNode, "var");
						// init falls back to 0 and step to 1; done falls back to -1, which is then
						// rejected, so a done that really evaluates to -1 is rejected too.
						int iInit = Lib.giStrToIntDef(msParseEvaluate(Lib.gsXmlAttr(oCurrentCmdNode, "init")), 0);
						int iDone = Lib.giStrToIntDef(msParseEvaluate(Lib.gsXmlAttr(oCurrentCmdNode, "done")), -1);
						if (iDone == -1)
							mRequiredValue(oCurrentCmdNode, String.Format("_for_ {0}: done value evaluated to non numeric value or missing", sVar));
						int iStep = Lib.giStrToIntDef(msParseEvaluate(Lib.gsXmlAttr(oCurrentCmdNode, "step")), 1);
						// Each pass pushes the loop variable as an int; the iterator part then
						// expands the body, pops the variable and steps. With init 0, done 2 and
						// step 1, the body is expanded for 0, 1 and 2, and a done below init
						// expands nothing.
						for (int i = iInit; i <= iDone; mPreprocess(oCurrentCmdNode.ChildNodes, oNewRoot), moPopVar(sVar), i += iStep)
							mPushVar(sVar, i, CVariableType.vtint);
						break;
					case "_var_":
						string sName = Lib.gsXmlAttr(oCurrentCmdNode, "name");
						if (sName == null)
							mRequiredValue(oCurrentCmdNode, "VAR: element 'name' not found");
						string sStructType = Lib.gsXmlAttr(oCurrentCmdNode, "type");
						if (sStructType == null)
							mRequiredValue(oCurrentCmdNode, "VAR: element 'type' not found");
						string sValue = Lib.gsXmlAttr(oCurrentCmdNode, "value");
						// The value is optional and is evaluated before the type name is checked.
						if (sValue != null)
							sValue = msParseEvaluate(sValue);
						CVariableType vType = mvType(sStructType);
						Object oValue = moGetValue(sValue, vType);
						// Pushed at the current call level and not removed by the loops, so it
						// stays visible after the enclosing body until its call level ends.
						mPushVar(sName, oValue, vType);
						break;
					case "_setvar_":
						string sName2 = Lib.gsXmlAttr(oCurrentCmdNode, "name");
						if (sName2 == null)
							mRequiredValue(oCurrentCmdNode, "SETVAR: element 'name' not found");
						string sValue2 = Lib.gsXmlAttr(oCurrentCmdNode, "value");
						if (sValue2 == null)
							mRequiredValue(oCurrentCmdNode, "SETVAR: element 'value' not found");
						sValue2 = msParseEvaluate(sValue2);
						int iStack;
						// Changes the topmost entry in place, even one declared outside the
						// current procedure, and keeps its declared type.
						CVariableStackItem oVarTop = moGetTopVariable(sName2, out iStack, false);
						Object oValue2 = moGetValue(sValue2, oVarTop.pvtType);
						oVarTop.poValue = oValue2;
						break;
					case "_exception_":
						// The value attribute is reported as written; it is not evaluated.
						string sExcMsg = Lib.gsXmlAttr(oCurrentCmdNode, "value");
						mDumpException(oCurrentCmdNode, sExcMsg);
						break;
					case "_debug_":
						string sMessage = Lib.gsXmlAttr(oCurrentCmdNode, "value");
						sMessage = msParseEvaluate(sMessage);
						StreamWriter oLogWriter;
						if (fsDebugFile == null)
						{
							// fsDebugPath is prefixed as it is, so it needs a trailing separator
							// for the log to land inside that folder.
							fsDebugFile = fsDebugPath + string.Format("DVCDebug_{0}{1}", DateTime.Now.ToString("yyyyMMdd_HHmmss"), ".log");
							oLogWriter = File.CreateText(fsDebugFile);
						}
						else
							oLogWriter = File.AppendText(fsDebugFile);
						oLogWriter.WriteLine(sMessage);
						oLogWriter.Close();
						break;
					case "_if_":
						string sCondExpression = Lib.gsXmlAttr(oCurrentCmdNode, "condition");
						if (sCondExpression == null)
							mRequiredValue(oCurrentCmdNode, "IF: condition not set");
						// The markers are stripped rather than evaluated piece by piece, so the
						// whole attribute is one expression; "[%2&lt;2%]" in the file reaches the
						// evaluator as 2<2.
						sCondExpression = sCondExpression.Replace("[%", "").Replace("%]", "");
						// moEvaluate is used instead of msEvaluate because the raw result must be
						// a bool, not its "1" or "0" text.
						Object oCondResult = moEvaluate(sCondExpression);
						if (! (oCondResult is bool))
							mRequiredValue(oCurrentCmdNode, "IF: condition not resulted in bool");
						if ((bool)oCondResult == true)
							oNode = oCurrentCmdNode["then"];
						else
							oNode = oCurrentCmdNode["else"];
						// A missing branch for the chosen outcome expands nothing; only an _if_
						// with neither then nor else is an error.
						if (oNode == null)
						{
							if (oCurrentCmdNode["then"] == null && oCurrentCmdNode["else"] == null)
								mRequiredValue(oCurrentCmdNode, "IF: 'else' nor 'then' node not found");
							break;
						}
						mPreprocess(oNode.ChildNodes, oNewRoot);
						break;
					case "_switch_":
						string sExpression = Lib.gsXmlAttr(oCurrentCmdNode, "expression");
						if (sExpression == null)
							mRequiredValue(oCurrentCmdNode, "SWITCH: expression not set");
						// The markers are stripped as in _if_, and the result is compared as text,
						// so a true result matches case value "1".
						sExpression = sExpression.Replace("[%", "").Replace("%]", "");
						string sResult = msEvaluate(sExpression);
						XmlNode oDefaultNode = null;
						int iCaseCount = 0;
						oNode = null;
						// The first case whose value equals the text wins; default may stand
						// anywhere and is used only when no case matches. Cases without a value
						// attribute are counted but never match, and if cases exist but none
						// matches and there is no default, nothing is expanded.
						foreach (XmlNode oCaseNode in oCurrentCmdNode.ChildNodes)
						{
							if (oCaseNode.Name == "default")
							{
								oDefaultNode = oCaseNode;
								continue;
							}
							if (oCaseNode.Name != "case")
								continue;
							iCaseCount ++;
							string sCaseValue = Lib.gsXmlAttr(oCaseNode, "value");
							if (sCaseValue == null)
								continue;
							if (sCaseValue == sResult)
							{
								oNode = oCaseNode;
								break;
							}
						}
						if (oNode == null && oDefaultNode != null)
							oNode = oDefaultNode;
						if (oNode == null && iCaseCount == 0)
							mRequiredValue(oCurrentCmdNode, "SWITCH: 'case' nor 'default' node not found");
						if (oNode != null)
							mPreprocess(oNode.ChildNodes, oNewRoot);
						break;
					case "_array_":
						// The name is used as written, without evaluation, and is global for the
						// document, so the same _array_ reached twice, for example inside a loop,
						// fails.
						string sArrayName = Lib.gsXmlAttr(oCurrentCmdNode, "name");
						if (sArrayName == null)
							mRequiredValue(oCurrentCmdNode, "array: element 'name' not found");
						if (foArrayList.Contains(sArrayName))
							mDumpException(oCurrentCmdNode, string.Format("Array [{0}] already exists", sArrayName));
						XmlNode oItems = oCurrentCmdNode["items"];
						if (oItems == null)
							mDumpException(oCurrentCmdNode, string.Format("Array [{0}]: element items not found!", sArrayName));
						if (oItems.ChildNodes.Count == 0)
							mDumpException(oCurrentCmdNode, string.Format("Array [{0}]: no items in [items]!", sArrayName));
						// Only checks that ids are unique; the source node itself is what gets
						// stored. Two items without an id also count as duplicates.
						ArrayList aIds = new ArrayList();
						foreach (XmlNode oItem in oItems.ChildNodes)
						{
							string sId = Lib.gsXmlAttr(oItem, "id");
							if (aIds.Contains(sId))
								mDumpException(oCurrentCmdNode, string.Format("Duplicated item id = [{0}] in array [{1}]", sId, sArrayName));
							aIds.Add(sId);
						}
						aIds.Clear();
						foArrayList.Add(sArrayName, oCurrentCmdNode);
						break;
					case "_call_":
						string sProcedure = Lib.gsXmlAttr(oCurrentCmdNode, "id");
						if (sProcedure == null)
							mRequiredValue(oCurrentCmdNode, "procedure: element 'id' not found");
						// Only procedures registered by a _procedures_ element already reached are
						// found.
						XmlNode oProcedureNode = (XmlNode)foProcedureList[sProcedure];
						if (oProcedureNode == null)
							mDumpException(oCurrentCmdNode, string.Format("procedure [{0}] not defined in this point", sProcedure));
						// Arguments and any _var_ in the body go on the new level; the finally
						// block removes that whole level and restores fiLevel even when the body
						// throws.
						fiLevel ++;
						try
						{
							XmlNode oArgumentsNode = oProcedureNode["arguments"];
							CVariableType vArgType = CVariableType.vtUnknown;
							// Each attribute other than id is an argument value: its type comes
							// from the argument definition with the same id, its text is evaluated
							// against the current stack, and it is pushed at the new level.
							foreach (XmlAttribute oArgNode in oCurrentCmdNode.Attributes)
							{
								if (oArgNode.Name == "id")
									continue;
								foreach (XmlNode oArgDefNode in oArgumentsNode.ChildNodes)
								{
									if (oArgDefNode.Name != "argument")
										continue;
									string sArgName = Lib.gsXmlAttr(oArgDefNode, "id");
									if (sArgName == null)
										continue;
									if (sArgName != oArgNode.Name)
										continue;
									string sTypeString = Lib.gsXmlAttr(oArgDefNode, "type");
									if (sTypeString == null)
										mRequiredValue(oArgNode, String.Format("CALL: element type for argument [{1}] of procedure [{0}] not found", sProcedure, sArgName));
									vArgType = mvType(sTypeString);
									break;
								}
								string sExpression1 = msParseEvaluate(oArgNode.Value);
								Object oValue1 = moGetValue(sExpression1, vArgType);
								mPushVar(oArgNode.Name, oValue1, vArgType);
							}
							string sVarList = "";
							if (oArgumentsNode != null)
							{
								// Declared arguments that the call did not pass get the default
								// from their value attribute, converted but not evaluated.
								foreach (XmlNode oArgDefNode in oArgumentsNode.ChildNodes)
								{
									if (oArgDefNode.Name != "argument")
										continue;
									string sArgName = Lib.gsXmlAttr(oArgDefNode, "id");
									if (sArgName == null)
										mRequiredValue(oArgDefNode, "procedure: element 'id' not found");
									string sTypeString = Lib.gsXmlAttr(oArgDefNode, "type");
									if (sTypeString == null)
										mRequiredValue(oArgDefNode, string.Format("CALL: element type for argument of procedure [{0}] not found", oProcedureNode.Name));
									vArgType = mvType(sTypeString);									
									int iStack1;
									CVariableStackItem oArgVar = moGetTopVariable(sArgName, out iStack1, true);
									// An entry at another level is the caller's variable of the
									// same name, not a passed argument, so the default is pushed
									// to shadow it.
									if (oArgVar == null || oArgVar.piLevel != fiLevel)
									{
										string sDefault = Lib.gsXmlAttr(oArgDefNode, "value");
										if (sDefault == null)
											mRequiredValue(oArgDefNode, string.Format("Not found default value for [{0}], procedure: [{1}]", sArgName, sProcedure));
										Object oDefault = moGetValue(sDefault, vArgType);
										mPushVar(sArgName, oDefault, vArgType);
									}
									string sArgValue = "";
									Object oTemp = moPeekVar(sArgName, true);
									if (oTemp != null)
										sArgValue = oTemp.ToString();
									sVarList += string.Format("{0} = [{1}],", sArgName, sArgValue);
								}
							}
							// For a procedure p with arguments a (int, default 1) and b (string,
							// default x), <_call_ id="p" a="5"/> pushes a as 5 and b as x, and
							// this entry reads p(a = [5],b = [x],).
							foCallStack.Add(string.Format("{0}({1})", sProcedure, sVarList));
							XmlNode oBodyNode = oProcedureNode["body"];
							if (oBodyNode == null)
								mRequiredValue(oProcedureNode, string.Format("procedure [{0}]: element 'body' not found", sProcedure));
							// The body's output goes straight into oNewRoot; the _call_ element
							// itself produces no node.
							mPreprocess(oBodyNode.ChildNodes, oNewRoot);
							foCallStack.RemoveAt(foCallStack.Count-1);
						}
						finally
						{
							mPopLevelVariables(fiLevel);
							fiLevel --;
						}
						break;
					case "_procedures_":
						// Registers each procedure child by id without expanding it; other
						// children are ignored, and an id already registered anywhere earlier is
						// an error.
						foreach (XmlNode oProcedure in oCurrentCmdNode.ChildNodes)
						{
							if (oProcedure.Name != "procedure")
								continue;
							string sProcId = Lib.gsXmlAttr(oProcedure, "id");
							if (sProcId == null)
								mRequiredValue(oCurrentCmdNode, "procedures: element 'id' not found");
							if (foProcedureList.Contains(sProcId))
								mDumpException(oCurrentCmdNode, string.Format("procedure [{0}] is already defined", sProcId));
							foProcedureList.Add(sProcId, oProcedure);
						}
						break;
					case "_forarray_":
						string sArrayName2 = Lib.gsXmlAttr(oCurrentCmdNode, "arrayname");
						if (sArrayName2 == null)
							mRequiredValue(oCurrentCmdNode, "forarray: attribute 'arrayname' not found");
						// Unlike the _array_ name, this name is evaluated, so it can come from a
						// variable.
						sArrayName2 = msParseEvaluate(sArrayName2);
						XmlNode oArrayNode = (XmlNode)foArrayList[sArrayName2];
						if (oArrayNode == null)
							mDumpException(oCurrentCmdNode, string.Format("Array [{0}] is not defined.", sArrayName2));
						XmlNode oItems2 = oArrayNode["items"];
						if (oItems2 == null)
							mRequiredValue(oCurrentCmdNode, string.Format("element items not found for array [{0}]", sArrayName2));
						string sArrayVar = Lib.gsXmlAttr(oCurrentCmdNode, "var");
						if (sArrayVar == null)
							mRequiredValue(oCurrentCmdNode, "forarray: attribute 'var' not found");
						// The var holds each item's id as a string, in item order; with the rtypes
						// array from the class summary it takes ds1603, then ds1603l1, and the
						// body is expanded once for each.
						foreach (XmlNode oItem in oItems2.ChildNodes)
						{
							string sId = Lib.gsXmlAttr(oItem, "id");
							mPushVar(sArrayVar, sId, CVariableType.vtstring);
							mPreprocess(oCurrentCmdNode.ChildNodes , oNewRoot);
							moPopVar(sArrayVar);
						}
						break;
					default:
						// Any other underscore name is an error, so misspelled commands never
						// reach the output.
						if (oCurrentCmdNode.Name.StartsWith("_"))
							mDumpException(oCurrentCmdNode, String.Format("Unknown preprocessor command: [{0}]", oCurrentCmdNode.Name));
						// Other nodes, text included, are copied; for an element, its children are
						// then expanded into the copy.
						oNode = moCopyNode(oCurrentCmdNode, oNewRoot);
						mPreprocess(oCurrentCmdNode.ChildNodes, oNode);
						break;
				}
			}
		}

		/// <summary>
		/// Removes every entry of one level, scanning from the top so that RemoveAt does not shift
		/// entries still to be checked.
		/// </summary>
		private void mPopLevelVariables(int iLevel)
		{
			for (int i = foVariableStack.Count - 1; i >= 0; i--)
			{
				CVariableStackItem oVar = (CVariableStackItem)foVariableStack[i];
				if (oVar.piLevel == iLevel)
					foVariableStack.RemoveAt(i);
			}
		}
		/// <summary>
		/// Clears the per-document state; fsDebugFile and the include guard are left as they are.
		/// </summary>
		private void mInit()
		{
			fiLevel = 0;
			foArrayList.Clear();
			foProcedureList.Clear();
			foVariableStack.Clear();
			foCallStack.Clear();
		}
		/// <summary>
		/// Public entry that preprocesses an already loaded tree; include elements are only spliced
		/// in by moLoad, so a tree passed here directly keeps them as plain copied nodes.
		/// </summary>
		public void gPreprocess(XmlNode oRootNode, out XmlDocument oNewDocument)
		{
			mInit();
			oNewDocument = new XmlDocument();
			// The output root keeps the source root's name as written, while its attribute values
			// are evaluated like any element's.
			oNewDocument.LoadXml(string.Format("<{0} />", oRootNode.Name));
			foreach (XmlAttribute oAttr in oRootNode.Attributes)
				Lib.gSetNodeAttr(oNewDocument.DocumentElement, oAttr.Name, msParseEvaluate(oAttr.Value));
			mPreprocess(oRootNode.ChildNodes, oNewDocument.DocumentElement);
		}
	}
}
