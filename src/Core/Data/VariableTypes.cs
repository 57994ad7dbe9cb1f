/*
 * Enumerates two variable kinds, Dynamic and Override, with values 0 and 1.
 */
namespace Core.Data
{
    public enum VariableTypes
    {
        Dynamic,
        Override
    }
}
