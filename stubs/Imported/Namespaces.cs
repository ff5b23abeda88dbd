// Declares the namespaces that src only imports (using directives whose types are never used), so those usings compile.
namespace HedgehogTeam.EasyTouch { }
namespace RayFire { }
namespace MadLevelManager { }
namespace Artngame.SKYMASH.TDM { }
namespace Artngame.SKYMASH.TDM_N { }
namespace UnityStandardAssets.ImageEffects { }
namespace UnityEngine.Assertions { }
namespace HeavyMachinery.Utils { }
namespace WarehouseWars.Task { }
namespace NorneNex.Services { }
namespace Mg.Events { }
