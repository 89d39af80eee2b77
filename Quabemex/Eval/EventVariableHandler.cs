/*
 * Event signature taking the sender and a CVariableEventArgs argument.
 */
namespace Quabemex.Eval
{
    public delegate void EventVariableHandler(object sender, CVariableEventArgs e);
}
