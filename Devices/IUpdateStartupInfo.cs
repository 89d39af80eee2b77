/*
 * Single-method contract that receives startup information as a text string.
 */
namespace Devices
{
  public interface IUpdateStartupInfo
  {
    void gUpdateStartUpInfo(string sText);
  }
}
