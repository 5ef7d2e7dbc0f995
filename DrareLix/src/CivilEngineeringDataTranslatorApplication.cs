/*
 * Registers an AutoCAD extension application whose load and unload hooks do nothing.
 */
using Autodesk.AutoCAD.Runtime;

namespace DrareLix
{
  class CivilEngineeringDataTranslatorApplication : IExtensionApplication
  {
    #region IExtensionApplication Members

    public void Initialize() { }
    public void Terminate() { }

    #endregion
  }
}
