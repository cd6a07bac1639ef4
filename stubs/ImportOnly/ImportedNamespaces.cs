// Stand-in for outside libraries the game only imports (`using`) and calls nothing from: Zenject's
// ModestTree, Devion Games, VacuumShaders MeshMaterializer, Facebook's MiniJSON and ZipUtils. Each
// namespace holds only a marker so the imports resolve.
namespace ModestTree
{
    internal static class ImportedNamespace { }
}

namespace DevionGames
{
    internal static class ImportedNamespace { }
}

namespace VacuumShaders.MeshMaterializer
{
    internal static class ImportedNamespace { }
}

namespace Facebook.MiniJSON
{
    internal static class ImportedNamespace { }
}

namespace ZipUtils
{
    internal static class ImportedNamespace { }
}
