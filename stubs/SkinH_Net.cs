/*
 * Stand-in for the native skin engine SkinH_Net, which is not available here. MainForm only keeps
 * the object it is given, so the stand-in has no members and skins nothing.
 */
namespace SkinSharp
{
    public class SkinH_Net
    {
        public SkinH_Net()
        {
        }
    }
}
