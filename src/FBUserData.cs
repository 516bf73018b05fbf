/*
 * Player or friend entry with an id, a name, a score and an avatar. Equality and hashing use only
 * Id, while sorting orders entries by score.
 */
using System;
using System.Text;
using NiceJson;
using UnityEngine;

public class FBUserData : IComparable<FBUserData>
{
	public FBUserData() {
		Id = "user";
		Name = "Player";
		Score = 0;
	}

	public FBUserData(JsonNode json) {
		Id = json.GetString("id");
		Name = json.GetString("name");
		Score = 0;
	}

	public string Id { get; private set; }
	public string Name { get; set; }
	public int Score { get; set; }
	
	public Texture2D Picture { get; set; }

	public static bool operator ==(FBUserData a, FBUserData b) {
		if ((object) a == null && (object) b == null)
			return true;
		if ((object) a == null || (object) b == null)
			return false;
		return a.Equals(b);
	}

	public static bool operator !=(FBUserData a, FBUserData b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		FBUserData other = obj as FBUserData;
		if ((object) other == null)
			return false;
		// Two entries with the same Id are equal even when their names or scores differ.
		return this.Id == other.Id;
	}

	public override int GetHashCode() {
		return this.Id.GetHashCode();
	}

	public int CompareTo(FBUserData other) {
		// The comparison is reversed so that Sort puts the highest score first, for example 50,
		// 30, 10.
		if (this.Score > other.Score)
			return -1;
		if (this.Score < other.Score)
			return 1;
		return 0;
	}
}
