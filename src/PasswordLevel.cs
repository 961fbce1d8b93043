/*
 * Ranks password strength from None (0) up to Very_Strong (5).
 */
namespace Pelleren
{
    public enum PasswordLevel
    {
        None=0,
        Very_Week=1,
        Week=2,
        Good=3,
        Strong=4,
        Very_Strong=5
    }
}
