/*
 * Declares enums for an editor's add or edit state and a diagnostic view type.
 */
using System;
using e=System.Enum;

namespace ExConfig
{
	public enum UserEditorState
	{
		add		= 0,
		edit	= 1
	}

	public enum DiagnosticViewType
	{
		dvtDevDev = 0,
		dvtSenAct = 1
	}
}
