// Stand-in for Ziggurat, not the library.
// Only imported by the game (using Ziggurat;): the namespace must exist, nothing in it is called.
namespace Ziggurat { static class Imported { } }
