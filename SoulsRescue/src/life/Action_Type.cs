/*
 * Names the kinds of action a creature can take, numbered in groups of ten.
 */
namespace welleren.soulsrescue.roguelike.life
{
    enum Action_Type
    {
        none = 0,
        move = 1,
        dontpass = 2,
        attack = 10,
        ranged_attack = 11,
        opendoor = 20
    }
}
