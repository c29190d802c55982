// Namespaces the first-commit files import that hold none of the game's types.
namespace GOLib.Tool { }
namespace GOLib.ExtendType { }
namespace GameEngine.Data { }
namespace SLGSanGuo.Data { }
namespace SLGSanGuo.ObscuredTypes { }
namespace UI { }
