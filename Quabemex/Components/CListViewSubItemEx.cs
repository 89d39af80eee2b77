using System.Windows.Forms;

namespace Quabemex.Components
{
///<summary><para>Erbt die ListViewSubItem-Klasse.&#160;</para><para></para></summary>
public class CListViewSubItemEx : ListViewItem.ListViewSubItem
{
	// private variables...
	private object 	foTag;


/// <summary>
/// Konstruktor der intializiert#.
/// </summary>
///<param name="oOwner">Das LiewView-Item für das es die SubItems gibt.</param>
///<param name="sText">Der Text des SubItems.</param>
///<remarks>Es wird diekt das Objekt der Basis-Klasse aufgerufen.</remarks>
	public CListViewSubItemEx(ListViewItem oOwner, string sText) : base(oOwner, sText)
	{
	}

///<summary><para>Das öffenlich zugängliche Tag-Objekt.&#160;</para><para></para></summary>
	public object poTag
	{
		// Only a holder: nothing in this class reads foTag, so whatever the caller stores stays
		// attached to this subitem unchanged.
		get{ return foTag; }
		set{ foTag = value; }
	}
}   // public class CListViewSubItemEx
}   // namespace Quabemex.Components
