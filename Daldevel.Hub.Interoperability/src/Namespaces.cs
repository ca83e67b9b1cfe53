// Namespaces that files of this part import but whose classes are not in the first commit; no line
// uses a class from them.
namespace Daldevel.Hub.Interoperability.Extensions { }
namespace Daldevel.Hub.Interoperability.Serializers { }
