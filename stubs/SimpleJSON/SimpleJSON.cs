// Stand-in for the SimpleJSON library: the game's scripts only name its namespace.
namespace SimpleJSON
{
}
