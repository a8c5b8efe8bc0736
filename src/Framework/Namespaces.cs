// namespaces the game imports; each holds a marker type where no real type of the game belongs
namespace PribeZa.JZB
{
    internal static class JZBMarker
    {
    }
}

namespace PribeZa.Tween
{
    internal static class TweenMarker
    {
    }
}

namespace FruitCrushSaga
{
    internal static class FruitCrushSagaMarker
    {
    }
}

namespace LuaInterface
{
    internal static class LuaInterfaceMarker
    {
    }
}
