/*
 * Serializable record of one detected image region: whether it is an island, its outline vertices
 * before and after reduction, their winding, and the resulting vertices and triangle indices.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class ColliderRegionData {
	
	public IslandDetector.Region mDetectedRegion;
	
	public bool mRegionIsIsland = true;
	
	public List<Vector2> mIntermediateOutlineVertices;
	public List<Vector2> mReducedOutlineVertices;
	public bool mOutlineVertexOrderIsCCW = true;
	
	public Vector3[] mResultVertices;
	public int[] mResultTriangleIndices;
}
