/*
 * One candidate word on the wheel, whose Index is its generation order, its view slot and the
 * source of the spell type.
 */
using Scellecs.Morpeh;

namespace Features.Wheel.Components
{
    public struct WheelWord : IComponent
    {
        public int Index { get; private set; }
        public string Word { get; private set; }

        public WheelWord(int index, string word)
        {
            Index = index;
            Word = word;
        }
    }
}
