// Namespaces that some files import but that no file of this version defines (they come from
// other versions of the game, or name helpers this version does not have). Nothing is used from
// them; the empty declarations let the imports compile.

namespace Piece
{
}

namespace Tutorial
{
}

namespace TileMatch
{
}

namespace ASqlite
{
}

namespace DoublePath
{
}

namespace PrePlumber
{
}

namespace GameSettings
{
}

namespace GiftUnityAdsHelper
{
}

// SCGamingView imports the AppsFlyer SDK's namespace but uses nothing from it; the AppsFlyer
// class it would use is the global one.
namespace AppsFlyerSDK
{
}
