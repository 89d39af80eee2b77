/*
 * Event signature taking the sender and a CAdditionalFunctionEventArgs argument.
 */
namespace Quabemex.Eval
{
    public delegate void EventAdditionalFunctionHandler(object sender, CAdditionalFunctionEventArgs e);
}
