using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that knows the octagon geometry the runner's moves follow and builds each level as a
/// chain of wall stretches from z = 0 to the finish. Side 0 is the floor below the pivot and sides go
/// round anticlockwise, 45° each, as OctagonPart.SetPart turns them.
/// </summary>
public class OctagonGenerator : MonoBehaviour {
	public float octagonRadius = 2f;
	public float octagonPartHeight = 0.2f;

	// A move lasts 10 steps and a flip 20 (Player's moveAnimationDuration and jumpAnimationDuration at
	// 60 steps a second), at up to about 1.06 units a step. Two stretches overlap by more than that.
	private const float moveLength = 10f * 1.06f;
	private const float flipLength = 20f * 1.06f;
	// Extra sides keep this far from a change of stretch, so the runner's look-ahead never sees them.
	private const float extraSidesMargin = 12f;
	private const float endlessLevelLength = 20000f;
	private const float endlessHardestAt = 12000f;

	private enum Move {
		Left,
		Right,
		LeftInner,
		RightInner,
		LeftOuter,
		RightOuter,
		Flip
	}

	private static OctagonGenerator instance;
	public static OctagonGenerator Instance {
		get { return instance; }
	}

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}

	#region Geometry

	private static Vector2 Direction (float angle) {
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}

	public int OpposingSide (int side) {
		return (side + 4) % 8;
	}

	public int LeftInnerSide (int side) {
		return (side + 7) % 8;
	}

	public int RightInnerSide (int side) {
		return (side + 1) % 8;
	}

	public int LeftOuterSide (int side) {
		return (side + 1) % 8;
	}

	public int RightOuterSide (int side) {
		return (side + 7) % 8;
	}

	/// <summary>
	/// The centre of the octagon beyond the wall of the given side.
	/// </summary>
	public Vector2 OpposingPivot (Vector2 pivot, int side) {
		return pivot + Direction(side * Mathf.PI / 4f - Mathf.PI / 2f) * 2f * octagonRadius;
	}

	public Vector2 LeftOuterPivot (Vector2 pivot, int side) {
		return OpposingPivot(pivot, side) + Direction(side * Mathf.PI / 4f + 3f * Mathf.PI / 4f) * 2f * octagonRadius;
	}

	public Vector2 RightOuterPivot (Vector2 pivot, int side) {
		return OpposingPivot(pivot, side) + Direction(side * Mathf.PI / 4f + Mathf.PI / 4f) * 2f * octagonRadius;
	}

	/// <summary>
	/// One wall's width along the side, 2·tan(22.5°)·radius.
	/// </summary>
	public Vector2 LeftPivot (Vector2 pivot, int side) {
		return pivot - Direction(side * Mathf.PI / 4f) * 2f * Mathf.Tan(22.5f * Mathf.Deg2Rad) * octagonRadius;
	}

	public Vector2 RightPivot (Vector2 pivot, int side) {
		return pivot + Direction(side * Mathf.PI / 4f) * 2f * Mathf.Tan(22.5f * Mathf.Deg2Rad) * octagonRadius;
	}

	/// <summary>
	/// Turns a vector given for side 0 by 45° for each side, anticlockwise.
	/// </summary>
	public Vector2 TransformVectorFromBottomSideSpaceToAnySideSpace (Vector2 vector, int side) {
		float angle = side * Mathf.PI / 4f;
		return new Vector2(vector.x * Mathf.Cos(angle) - vector.y * Mathf.Sin(angle), vector.x * Mathf.Sin(angle) + vector.y * Mathf.Cos(angle));
	}

	#endregion

	#region Level Generation

	/// <summary>
	/// Builds one level from z = 0 and returns its length. The way is a chain of stretches, each a wall
	/// on one side of one pivot; the next stretch lies one of the runner's moves away and overlaps it
	/// along z by more than that move covers. In the middle of a stretch further sides of its pivot may
	/// join the way's side as an arc, and obstacles stand on the walls. Harder levels, and endless mode
	/// further along z, get shorter stretches, fewer extra sides and more obstacles.
	/// </summary>
	public float GenerateLevel (int levelIndex, bool isEndlessMode, List<OctagonPart> parts, ref Vector2 finishPivot, ref int finishSide) {
		// Music sets last 30, 45 and 60 s; the length aims at that run time at about the level's speed.
		float levelSeconds = levelIndex < 2 ? 30f : (levelIndex < 5 ? 45f : 60f);
		float levelLength = isEndlessMode ? endlessLevelLength : levelSeconds * 60f * Mathf.Min(1.025f, 0.55f + 0.015f * levelIndex);
		Vector2 pivot = new Vector2(0f, 0f);
		int side = 0;
		float from = 0f;
		float overlapIn = 0f;
		while (true) {
			float difficulty = isEndlessMode ? Mathf.Clamp01(from / endlessHardestAt) : Mathf.Clamp01(levelIndex / 30f);
			Move move = (Move)Random.Range(0, 7);
			float overlapOut = (move == Move.Flip ? flipLength : moveLength) + Mathf.Lerp(14f, 5f, difficulty);
			float middle = Mathf.Lerp(100f, 15f, difficulty) * Random.Range(0.8f, 1.25f);
			float to = from + overlapIn + middle + overlapOut;
			bool last = to > levelLength - 20f;
			if (last) {
				overlapOut = 0f;
				to = Mathf.Max(to, levelLength + 40f);
			}
			AddStretch(parts, pivot, side, from, to, from + overlapIn, to - overlapOut, difficulty, levelLength);
			if (last) {
				finishPivot = pivot;
				finishSide = side;
				return levelLength;
			}
			NextStretch(move, ref pivot, ref side);
			from = to - overlapOut;
			overlapIn = overlapOut;
		}
	}

	private void NextStretch (Move move, ref Vector2 pivot, ref int side) {
		Vector2 nextPivot = pivot;
		int nextSide = side;
		if (move == Move.Left) {
			nextPivot = LeftPivot(pivot, side);
		} else if (move == Move.Right) {
			nextPivot = RightPivot(pivot, side);
		} else if (move == Move.LeftInner) {
			nextSide = LeftInnerSide(side);
		} else if (move == Move.RightInner) {
			nextSide = RightInnerSide(side);
		} else if (move == Move.LeftOuter) {
			nextPivot = LeftOuterPivot(pivot, side);
			nextSide = LeftOuterSide(side);
		} else if (move == Move.RightOuter) {
			nextPivot = RightOuterPivot(pivot, side);
			nextSide = RightOuterSide(side);
		} else {
			nextSide = OpposingSide(side);
		}
		pivot = nextPivot;
		side = nextSide;
	}

	/// <summary>
	/// The way's wall from 'from' to 'to'; between wayFrom and wayTo, clear of both changes of stretch,
	/// an arc of extra sides and the obstacles.
	/// </summary>
	private void AddStretch (List<OctagonPart> parts, Vector2 pivot, int side, float from, float to, float wayFrom, float wayTo, float difficulty, float levelLength) {
		AddPart(parts, pivot, side, from, to).SetAsOctagonPart();
		bool[] walls = new bool[8];
		walls[side] = true;
		float extraFrom = wayFrom + extraSidesMargin;
		float extraTo = wayTo - extraSidesMargin;
		if (extraTo - extraFrom > 10f && Random.value < Mathf.Lerp(0.85f, 0.25f, difficulty)) {
			int arc = Random.Range(2, Mathf.FloorToInt(Mathf.Lerp(8f, 3f, difficulty)) + 1);
			int first = side + 8 - Random.Range(0, arc);
			for (int i = 0; i < arc; i++) {
				int s = (first + i) % 8;
				if (s != side) {
					walls[s] = true;
					AddPart(parts, pivot, s, extraFrom, extraTo).SetAsOctagonPart();
				}
			}
		}
		float z = Mathf.Max(wayFrom, 25f) + Random.Range(5f, 20f);
		while (z + 4f < Mathf.Min(wayTo, levelLength - 30f)) {
			float length = Random.Range(2f, 4f);
			bool inArc = z >= extraFrom && z + length <= extraTo;
			AddObstacles(parts, pivot, side, inArc ? walls : new bool[8], z, z + length, difficulty);
			z += length + Mathf.Lerp(70f, 20f, difficulty) * Random.Range(0.6f, 1.4f);
		}
	}

	/// <summary>
	/// Obstacles over one z range on some of the walled sides, never on every one of them while there
	/// are several. Neighbours over the same range join with wedges.
	/// </summary>
	private void AddObstacles (List<OctagonPart> parts, Vector2 pivot, int side, bool[] arcWalls, float from, float to, float difficulty) {
		bool[] walls = (bool[])arcWalls.Clone();
		walls[side] = true;
		List<int> walled = new List<int>();
		List<int> chosen = new List<int>();
		for (int s = 0; s < 8; s++) {
			if (walls[s]) {
				walled.Add(s);
				if (Random.value < Mathf.Lerp(0.3f, 0.6f, difficulty)) {
					chosen.Add(s);
				}
			}
		}
		if (walled.Count == 1 && Random.value > difficulty) {
			return;
		}
		if (chosen.Count == 0) {
			chosen.Add(walled[Random.Range(0, walled.Count)]);
		} else if (chosen.Count == walled.Count && walled.Count > 1) {
			chosen.RemoveAt(Random.Range(0, chosen.Count));
		}
		foreach (int s in chosen) {
			bool left = chosen.Contains(LeftInnerSide(s));
			bool right = chosen.Contains(RightInnerSide(s));
			OctagonPart.ObstacleJoinType joinType = left ? (right ? OctagonPart.ObstacleJoinType.LeftRight : OctagonPart.ObstacleJoinType.Left) : (right ? OctagonPart.ObstacleJoinType.Right : OctagonPart.ObstacleJoinType.None);
			AddPart(parts, pivot, s, from, to).SetAsObstacle(joinType);
		}
	}

	private OctagonPart AddPart (List<OctagonPart> parts, Vector2 pivot, int side, float from, float to) {
		OctagonPart part = new GameObject(pivot + " side " + side).AddComponent<OctagonPart>();
		part.SetPart(pivot, side, from, to);
		parts.Add(part);
		return part;
	}

	#endregion
}
