/*
 * The kinds of menu button, listed in the Raycast feature.
 */
namespace Features.Raycast.Data
{
    public enum ButtonTypes
    {
        Start,
        Exit,
        Continue,
        End,
        Meme
    }
}
