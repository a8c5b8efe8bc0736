/*
 * A BottomItem subtype that adds no members of its own.
 */
namespace FruitGarden
{
    public class FloorItem : BottomItem
    {
    }
}
