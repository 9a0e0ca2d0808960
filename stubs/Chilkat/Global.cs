// Stand-in for Chilkat's Global: UnlockBundle is Chilkat's own licence check, and this stand-in
// always refuses it.
namespace Chilkat
{
    public class Global
    {
        public string LastErrorText { get; private set; } = "";

        public bool UnlockBundle(string unlockCode)
        {
            LastErrorText = "UnlockBundle refused: this stand-in for Chilkat holds no licence and unlocks nothing.";
            return false;
        }
    }
}
