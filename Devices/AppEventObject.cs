/*
 * Two enumerations that classify application events: the event kind, and which topology or part
 * change happened.
 */
namespace Devices
{
  public enum EnumTypeAppEvent
  {
    aevNone,
    aevTopologyChange,
    aevProject,
    aevHandlerAction,
  }

  public enum EnumTopologyAction
  {
    atcTopologyInsert,
    atcTopologyDelete,
    atcTopologyUpdate,
    atcTopologyTemplate,
    atcTopologyPosition,
    atcPartMove,
    atcPartPosition,
  }
}
