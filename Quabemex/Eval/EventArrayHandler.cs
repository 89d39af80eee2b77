/*
 * Event signature taking the sender and a CArrayEventArgs argument.
 */
namespace Quabemex.Eval
{
    public delegate void EventArrayHandler(object sender, CArrayEventArgs e);
}
