/*
 * Int-valued Resource adding nothing to the generic base class.
 */
namespace Core.Data
{
    public class RInt : Resource<int>
    {
    }
}
