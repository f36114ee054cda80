using UnityEngine;

namespace tk2dRuntime
{
	// Use this when internal data to a spritecollection changes, and you need to rebuild
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Returns true when this object draws from the given collection, so a rebuild is needed.
		/// </summary>
		bool UsesSpriteCollection (tk2dSpriteCollectionData spriteCollection); // Should check if this object "uses" the sprite collection in question
		void ForceBuild (); // Force build - rebuilds data from sprite collections, called by the sprite collection on end build
	}
}
