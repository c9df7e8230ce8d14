/*
 * Gives each level segment its shape, either a wall slab or an obstacle block, built once as a
 * one-unit-long mesh and shared by every part of that kind. SetPart stretches a part along z to
 * span fromPos to toPos, turns it by 45° per octagon side and moves it to its pivot, so one mesh
 * serves any length and side. The shared meshes are built lazily from OctagonGenerator.Instance's
 * radius and part height on the first SetAsOctagonPart or SetAsObstacle call. Those values must
 * therefore be set by then, and later changes do not reach cached meshes. Materials come from
 * OctagonManager.Instance.
 */
using UnityEngine;

public class OctagonPart : MonoBehaviour {
    private Vector2 pivot;
    private int side;
    private float fromPos;
    private float toPos;
    private bool isObstacle;

    /// <summary>
    /// Cached for all parts and built on first use.
    /// </summary>
    private static Mesh octagonPartMesh;
    /// <summary>
    /// One cached mesh per ObstacleJoinType, indexed by the enum's integer value.
    /// </summary>
    private static Mesh[] obstacleMesh;

    private static Mesh CreateOctagonPartMesh () {
        OctagonGenerator og = OctagonGenerator.Instance;
        float octagonRadius = og.octagonRadius;
        float octagonPartHeight = og.octagonPartHeight;
        Mesh octagonPart = new Mesh();
        octagonPart.name = "OctagonPartMesh";
        // Half the side of a regular octagon whose sides are radius away from the centre; a radius
        // of 5 gives about 2.07. The outer edge uses radius + height so that neighbouring slabs
        // meet along the 45° seams.
        float width = Mathf.Tan(22.5f * Mathf.Deg2Rad) * octagonRadius;
        float widthHigh = Mathf.Tan(22.5f * Mathf.Deg2Rad) * (octagonRadius + octagonPartHeight);
        // Vertices 0–3 form the outer face and 4–7 the inner face at y = -radius. Both run from z
        // 0 to 1, so the transform's z scale sets the length.
        Vector3[] vertices = new Vector3[] {
            new Vector3(-widthHigh, -octagonRadius - octagonPartHeight, 0f),
            new Vector3(widthHigh, -octagonRadius - octagonPartHeight, 0f),
            new Vector3(widthHigh, -octagonRadius - octagonPartHeight, 1f),
            new Vector3(-widthHigh, -octagonRadius - octagonPartHeight, 1f),
            new Vector3(-width, -octagonRadius, 0f),
            new Vector3(width, -octagonRadius, 0f),
            new Vector3(width, -octagonRadius, 1f),
            new Vector3(-width, -octagonRadius, 1f)
        };
        // Outer, inner, left, right and near-end faces, two triangles each. The far end at z = 1
        // is not drawn.
        int[] triIndex = new int[] {
            0, 1, 2, 0, 2, 3,
            4, 7, 5, 5, 7, 6,
            0, 3, 7, 0, 7, 4,
            1, 5, 6, 1, 6, 2,
            0, 4, 1, 1, 4, 5
        };
        Vector3[] meshVertices = new Vector3[30];
        Vector2[] meshUv = new Vector2[30];
        int[] meshTriIndex = new int[30];
        // Each index gets its own vertex, so RecalculateNormals gives flat per-face normals
        // instead of averaging across corners. All vertices share one UV coordinate.
        for (int i = 0; i < 30; i++) {
            meshUv[i] = new Vector2(0f, .25f);
            meshVertices[i] = vertices[triIndex[i]];
            meshTriIndex[i] = i;
        }
        octagonPart.vertices = meshVertices;
        octagonPart.uv = meshUv;
        octagonPart.triangles = meshTriIndex;
        octagonPart.RecalculateNormals();
        return octagonPart;
    }

    private static Mesh CreateObstacleMesh (ObstacleJoinType joinType) {
        OctagonGenerator og = OctagonGenerator.Instance;
        float octagonRadius = og.octagonRadius;
        float octagonPartHeight = og.octagonPartHeight;
        Mesh obstacle = new Mesh();
        obstacle.name = "ObstacleMesh" + joinType;
        float width = Mathf.Tan(22.5f * Mathf.Deg2Rad) * octagonRadius;
        Quaternion rotate = Quaternion.Euler(0, 0, -45f);
        Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, rotate, Vector3.one);
        // t is the corner (-width, radius + height) turned by -45° about z and moved down by
        // 2·radius. Vertices 8–11 place it at x = -t.x and x = t.x at both ends of z for the join
        // triangles.
        Vector2 t = m.MultiplyPoint3x4(new Vector3(-width, octagonRadius + octagonPartHeight, 0f));
        t -= new Vector2(0f, 2f * octagonRadius);
        Debug.Log(t.x.ToString("0.0000000"));
        Debug.Log(t.y.ToString("0.0000000"));
        // Vertices 0–7 form a block that stands on the wall's inner surface at y = -radius and
        // rises by the part height.
        Vector3[] vertices = new Vector3[] {
            new Vector3(-width, -octagonRadius, 0f),
            new Vector3(width, -octagonRadius, 0f),
            new Vector3(width, -octagonRadius, 1f),
            new Vector3(-width, -octagonRadius, 1f),
            new Vector3(-width, -octagonRadius + octagonPartHeight, 0f),
            new Vector3(width, -octagonRadius + octagonPartHeight, 0f),
            new Vector3(width, -octagonRadius + octagonPartHeight, 1f),
            new Vector3(-width, -octagonRadius + octagonPartHeight, 1f),
            new Vector3(-t.x, t.y, 0f),
            new Vector3(-t.x, t.y, 1f),
            new Vector3(t.x, t.y, 0f),
            new Vector3(t.x, t.y, 1f)
        };
        // The middle block has top, left, right and near-end faces and no base. Each join adds
        // three triangles that reach its side's extra vertices.
        int[] triIndexBoth = new int[] {
            //middle, 8 triangles
            4, 7, 5, 5, 7, 6,
            0, 3, 7, 0, 7, 4,
            1, 5, 6, 1, 6, 2,
            0, 4, 1, 1, 4, 5,
            //left, 3 triangles
            0, 8, 4, 7, 4, 9, 4, 8, 9,
            //right, 3 triangles
            1, 5, 10, 5, 6, 11, 5, 11, 10
        };
        int[] triIndexRight = new int[] {
            4, 7, 5, 5, 7, 6,
            0, 3, 7, 0, 7, 4,
            1, 5, 6, 1, 6, 2,
            0, 4, 1, 1, 4, 5,
            1, 5, 10, 5, 6, 11, 5, 11, 10
        };
        // Left reads only the first 33 indices of triIndexBoth, which are the middle and left
        // triangles. Right uses its own array, and None takes just the 24 middle indices.
        int[] triIndex = triIndexBoth;
        int arrayLength = 6 * 4; //24
        if (joinType == ObstacleJoinType.Left) {
            arrayLength = 6 * 4 + 3 * 3; //24 + 9 = 33
        }
        if (joinType == ObstacleJoinType.Right) {
            arrayLength = 6 * 4 + 3 * 3; //24 + 9 = 33
            triIndex = triIndexRight;
        }
        if (joinType == ObstacleJoinType.LeftRight) {
            arrayLength = 6 * 4 + 3 * 2 * 3; //24 + 18 = 42 = Both!
        }
        Vector3[] meshVertices = new Vector3[arrayLength];
        Vector2[] meshUv = new Vector2[arrayLength];
        int[] meshTriIndex = new int[arrayLength];
        for (int i = 0; i < arrayLength; i++) {
            meshUv[i] = new Vector2(0f, .75f);
            meshVertices[i] = vertices[triIndex[i]];
            meshTriIndex[i] = i;
        }
        obstacle.vertices = meshVertices;
        obstacle.uv = meshUv;
        obstacle.triangles = meshTriIndex;
        obstacle.RecalculateNormals();
        return obstacle;
    }

    public void SetPart (Vector2 pivot, int side, float fromPos, float toPos) {
        this.pivot = pivot;
        this.side = side;
        this.fromPos = fromPos;
        this.toPos = toPos;
        // The mesh is one unit long, so the z scale equals the length: fromPos 10 and toPos 14
        // give a scale of 4 spanning z 10 to 14.
        transform.localScale = new Vector3(1f, 1f, toPos - fromPos);
        transform.eulerAngles = new Vector3(0f, 0f, 45f * side);
        transform.position = new Vector3(pivot.x, pivot.y, fromPos);
    }

    /// <summary>
    /// Call SetAsOctagonPart or SetAsObstacle only once per object, because SetMesh adds new
    /// components rather than reusing existing ones.
    /// </summary>
    public void SetAsOctagonPart () {
        isObstacle = false;
        if (octagonPartMesh == null) {
            octagonPartMesh = CreateOctagonPartMesh();
        }
        SetMesh(octagonPartMesh, 8, OctagonManager.Instance.octagonMaterial);
    }

    public void SetAsObstacle (ObstacleJoinType joinType) {
        isObstacle = true;
        if (obstacleMesh == null) {
            // Sized for the four ObstacleJoinType values, so a new enum member needs a larger
            // array.
            obstacleMesh = new Mesh[4];
        }
        if (obstacleMesh[(int)joinType] == null) {
            obstacleMesh[(int)joinType] = CreateObstacleMesh(joinType);
        }
        SetMesh(obstacleMesh[(int)joinType], 9, OctagonManager.Instance.obstacleMaterial);
    }

    /// <summary>
    /// Shared mesh, a collider of it for the runner's raycasts, and the layer they mask: 8 for wall,
    /// 9 for obstacles.
    /// </summary>
    private void SetMesh (Mesh mesh, int layer, Material material) {
        gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        gameObject.AddComponent<MeshRenderer>().sharedMaterial = material;
        gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
        gameObject.layer = layer;
    }

    public enum ObstacleJoinType {
        None,
        Left,
        Right,
        LeftRight
    }

    #region Getters

    public Vector2 GetPivot () {
        return pivot;
    }
    public int GetSide () {
        return side;
    }

    public float GetFromPos () {
        return fromPos;
    }

    public float GetToPos () {
        return toPos;
    }

    #endregion

    #region Setters

    /// <summary>
    /// Rebuilds the transform through SetPart with the other stored values unchanged.
    /// </summary>
    public void SetFromPos (float newFromPos) {
        SetPart(pivot, side, newFromPos, toPos);
    }

    public void SetToPos (float newToPos) {
        SetPart(pivot, side, fromPos, newToPos);
    }

    #endregion

    #region Logic

    public bool IsObstacle () {
        return isObstacle;
    }

    #endregion
}
