/*
 * Holds a binary image, an outline algorithm reference and per-region collider data, and counts
 * how many of the regions are flagged as islands and how many as sea.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GeneratedColliderData{
	
	public PolygonOutlineFromImageFrontend mOutlineAlgorithm;
	
	public bool[,] mBinaryImage;
	
	public ColliderRegionData[] mColliderRegions;
	
	public int NumIslandRegions{
		get{
			
			// A null region array counts as zero regions, but every entry in a non-null array must
			// itself be non-null or this loop throws.
			if(mColliderRegions == null)
				return 0;
			
			int numIslandRegions = 0;
			
			for(int j = 0; j < mColliderRegions.Length; j++)
				if(mColliderRegions[j].mRegionIsIsland)
					numIslandRegions ++;
			
			return numIslandRegions;
		}
	}
	
	public int NumSeaRegions{
		get{
			
			if(mColliderRegions == null)
				return 0;
			
			int numSeaRegions = 0;
			
			// Every region falls into exactly one of the two totals, so NumIslandRegions plus
			// NumSeaRegions equals mColliderRegions.Length.
			for(int j = 0; j < mColliderRegions.Length; j++)
				if(!mColliderRegions[j].mRegionIsIsland)
					numSeaRegions ++;
			
			return numSeaRegions;
		}
	}
}
