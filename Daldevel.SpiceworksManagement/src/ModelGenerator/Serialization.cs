// SpiceworksDevice.cs imports this namespace of the model generator, which is not in the first commit;
// it uses nothing from it, so the namespace is only declared here.
namespace Daldevel.ModelGenerator.Serialization
{
}
