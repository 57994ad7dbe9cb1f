/*
 * Float-valued Resource adding nothing to the generic base class.
 */
namespace Core.Data
{
    public class RFloat : Resource<float>
    {
        
    }
}
