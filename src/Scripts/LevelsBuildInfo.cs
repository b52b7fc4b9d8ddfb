/*
 * Serializable level data: LevelInfo holds details for each level, and LevelsBuildInfo is an asset
 * listing scenes with build index and board sprite.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LevelInfo {
	public string SceneName;
	public int SceneBuildIndex;
    public int LevelIndex;
    public Sprite BoardSprite;
    public int Attempts;
}

public class LevelsBuildInfo : ScriptableObject {
	[System.Serializable]
	public class Level {
		public string SceneName;
		public int SceneBuildIndex;
		public Sprite BoardSprite;
	}
	
	public Level[] Levels;
}
