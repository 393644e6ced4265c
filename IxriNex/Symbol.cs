/*
 * Declares an empty Symbol class with no members.
 */
namespace IxriNex
{
    public class Symbol
    {
    }
}
