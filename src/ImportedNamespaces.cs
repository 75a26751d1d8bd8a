// Namespaces that some scripts import but that declare nothing these scripts use.
namespace BraroNex.Utils { }
namespace ObriLio { }
namespace Constants { }
