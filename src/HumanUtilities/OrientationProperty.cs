/*
 * Property of Orientation whose equality check uses the struct's == operator.
 */
namespace HumanUtilities
{
    public class OrientationProperty : Property<Orientation>
    {
        protected override bool IsEquals(Orientation another)
        {
            return Value == another;
        }
    }
}
