/*
 * Keeps diagram display settings in process-wide static properties. Each property is a plain
 * get/set over a private static field with no checks, so every reader and writer shares one copy.
 * Compile-time constants with default values sit beside them. Only the link width and the
 * function-name flag start out equal to their constants. The brush colours, the transparency
 * values and the text flags start at zero or false until something assigns them.
 */
using Devices;

namespace ExConfig
{
	/// <summary>
	/// Summary description for DiagramOptions.
	/// </summary>
	public class DiagramOptions
	{
	// sensors actuators links
	private static int fiStartBrushColor;
	public static int piStartBrushColor
		{
		get {return fiStartBrushColor;}
		set {fiStartBrushColor = value;}
		}

	private static int fiEndBrushColor;
	public static int piEndBrushColor
		{
		get {return fiEndBrushColor;}
		set {fiEndBrushColor = value;}
		}

	// fb locks links
	private static int fiStartBrushColorFBlocks;
	public static int piStartBrushColorFBlocks
		{
		get {return fiStartBrushColorFBlocks;}
		set {fiStartBrushColorFBlocks = value;}
		}

	private static int fiEndBrushColorFBlocks;
	public static int piEndBrushColorFBlocks
		{
		get {return fiEndBrushColorFBlocks;}
		set {fiEndBrushColorFBlocks = value;}
		}

	private static bool fbGreyedDeviceAsTransparent;
	public static bool pbGrayedDeviceAsTransparent
		{
		get {return fbGreyedDeviceAsTransparent;}
		set {fbGreyedDeviceAsTransparent = value;}
		}

	private static int fiGreyedDeviceTransparency;
	/// <summary>
	/// No range is enforced. Any int is stored and returned exactly as given.
	/// </summary>
	public static int piGreydDeviceTransparency
		{
		get {return fiGreyedDeviceTransparency;}
		set {fiGreyedDeviceTransparency = value;}
		}

	private static eDrawText feDrawText;
	public static eDrawText peDrawText
		{
		get {return feDrawText;}
		set {feDrawText = value;}
		}

	private static ZWV.frmZwvOption.EnumLinkWidth feLinkWidth = ZWV.frmZwvOption.EnumLinkWidth.elwStandard;
	public static ZWV.frmZwvOption.EnumLinkWidth peLinkWidth
		{
		get {return feLinkWidth;}
		set {feLinkWidth = value;}
		}

	private static bool fbShowFunctionNameAboveLink = true;
	public static bool pbShowFunctionNameAboveLink
		{
		get {return fbShowFunctionNameAboveLink;}
		set {fbShowFunctionNameAboveLink = value;}
		}

	/// <summary>
	/// The constants are int so they match the colour properties. The hex literals are larger than
	/// int.MaxValue, so the cast to int needs unchecked to compile.
	/// </summary>
	public const int ciLinksSensorsActuatorsStartColor = unchecked((int)0xFF0080C0);
	public const int ciLinksSensorsActuatorsEndColor = unchecked((int)0xFF400000);

	public const int ciLinksFBLocksStartColor = unchecked((int)0xFF0080FF);
	public const int ciLinksFBLocksEndColor = unchecked((int)0xFF76A55A);

	public const bool cbGrayedDeviceAsTransparent = true;	// neaktivni zarizeni se zobrazuje jako pruhledne
	public const int ciGrayedDeviceTransparency = 45;	// neaktivni zarizeni se zobrazuje jako pruhledne
	/// <summary>
	/// Combines three eDrawText values with bitwise OR, so a test for any one of them against this
	/// default succeeds.
	/// </summary>
	public const eDrawText ceDrawText = eDrawText.dwtTypeName | eDrawText.dwtPartName | eDrawText.dwtPartLocation;

	public const ZWV.frmZwvOption.EnumLinkWidth ceLinkWidth = ZWV.frmZwvOption.EnumLinkWidth.elwStandard;
	public const bool cbShowFunctionNameAboveLink = true;
	
	}
}
