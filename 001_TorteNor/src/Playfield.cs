/*
 * Declares Playfield, an internal class in TorteNor with no members.
 */
namespace TorteNor
{
    class Playfield
    {
    }
}
