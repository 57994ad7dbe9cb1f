/*
 * Vector3-valued Resource adding nothing to the generic base class.
 */
using UnityEngine;
namespace Core.Data
{
    public class RVector3 : Resource<Vector3>
    {
        
    }
}
