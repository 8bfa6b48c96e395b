/*
 * A single-member enum whose EMPTY value serves as a marker.
 */
namespace haxe.lang
{
	
	public enum EmptyObject {
		EMPTY,
	}
}
