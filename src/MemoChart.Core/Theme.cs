/*
 * Declares the two themes, Light and Dark, as an enum.
 */
namespace MemoChart.Core;

public enum Theme
{
    Light,
    Dark
}
