// Stand-ins for libraries that no registry here serves. C5 and JsonFx.Json are only named by `using` lines: their
// namespaces need no members. ION.Meta.IEvent is the marker interface the SyncCollections events extend.
namespace C5 { internal static class Namespace { } }
namespace JsonFx.Json { internal static class Namespace { } }
namespace ION.Meta { public interface IEvent { } }
