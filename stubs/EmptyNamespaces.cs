// Namespaces of outside packages that the scripts import but whose types they never use (Rewired,
// Modern UI Pack, Text Animator, Adventure Creator, the Kinematic Character Controller examples).
namespace Rewired { }
namespace Michsky.MUIP { }
namespace Febucci.UI { }
namespace AC { }
namespace KinematicCharacterController.Examples { }
namespace UnityEngine.Assertions { }
namespace UnityEngine.Serialization { }
