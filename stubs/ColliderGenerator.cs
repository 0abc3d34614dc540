// Stand-in for the collider-generator plug-in's types that ColliderRegionData and
// GeneratedColliderData name. No member of them is called, so they are empty.
public class IslandDetector
{
    public class Region { }
}

public class PolygonOutlineFromImageFrontend { }
