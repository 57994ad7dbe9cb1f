/*
 * Drag-and-drop layers; All is the only one defined.
 */
namespace GameConstants
{
    public static class DragAndDrop
    {
        public enum DnDLayer
        {
            All
        }
    }
}
