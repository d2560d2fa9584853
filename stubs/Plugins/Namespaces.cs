// Stands in for vendor namespaces that the scripts import but use nothing from. A namespace
// reaches the scripts only if it holds a type, hence one empty internal marker in each.
namespace P31 { static class Marker { } }
namespace P31RestKit { static class Marker { } }
namespace GGNetLib { static class Marker { } }
namespace MovementEffects { static class Marker { } }
namespace School { static class Marker { } }
