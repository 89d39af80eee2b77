/*
 * Bit flags that combine with OR; for example, TypeName|PartLocation gives 5.
 */
using System;

namespace Devices
{
  [Flags]
  public enum eDrawText
  {
    dwtNone = 0,
    dwtTypeName = 1,
    dwtPartName = 2,
    dwtPartLocation = 4,
  }
}
