// Kinds of effect an item or spell applies, by name.
namespace welleren.soulsrescue.roguelike
{
    class SpellFx
    {
        // 1 adds to a player attribute, as Item.use applies it.
        public enum fx_type { none = 0, player_buff = 1 }
    }
}
