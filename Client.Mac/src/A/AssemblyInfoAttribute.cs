/*
 * Defines an attribute that accepts one string and keeps nothing.
 */
namespace A
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
