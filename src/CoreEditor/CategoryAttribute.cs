using System;

namespace CoreEditor
{
    /// <summary>
    /// Groups behaviour-tree tasks in the editor's menu; a slash separates nested groups.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
