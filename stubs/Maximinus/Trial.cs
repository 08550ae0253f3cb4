// Replacement for the maker's library Maximinus (Trial: purchase rights of the gamer on a pad), written from its callers in src/.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Maximinus
{
    public static class Trial
    {
        public static bool UserCanPurchase(PlayerIndex playerIndex)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    return gamer.Privileges.AllowPurchaseContent;
                }
            }
            return false;
        }
    }
}
