/*
 * Serializable description of one enemy kind: its type and rank, whether it is state based, a
 * group probability range, leader and bug prefabs with pool sizes, and a required palette. The two
 * object pools are not serialized and are filled in through their setters once built.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

// ReSharper disable once CheckNamespace

[Serializable]
public class Enemy
{
    [SerializeField]
    private ENEMY_TYPE type;
    [SerializeField]
    private ENEMY_RANK rank;
    [SerializeField]
    private bool isStateBased;
    
    /// <summary>
    /// The attribute is given bounds of 0 and 100 for this range.
    /// </summary>
    [SerializeField]
    [LimitedRange(0f, 100f)]
    private LimitedRange groupProbablity;
    
    [SerializeField]
	private GameObject leaderPrefab;
    [SerializeField]
    private int leaderPoolSize;
    
    [SerializeField]
	private GameObject bugPrefab;
    [SerializeField]
    private int bugPoolSize;

    [SerializeField] 
	private LevelPalette.PALETTE_TYPE paletteRequirement = LevelPalette.PALETTE_TYPE.none;

	private ObjectPool leaderPool;
    private ObjectPool bugPool;

    public ENEMY_TYPE Type
    {
        get { return type; }
    }

    public ENEMY_RANK Rank
    {
        get { return rank; }
    }

	public LevelPalette.PALETTE_TYPE PaletteRequirement
	{
		get { return paletteRequirement; }
	}

	public bool IsStateBased
	{
		get { return isStateBased; }
	}

    public LimitedRange GroupProbablity
    {
        get { return groupProbablity; }
    }

    public GameObject LeaderPrefab
    {
        get { return leaderPrefab; }
    }

    public int LeaderPoolSize
    {
        get { return leaderPoolSize; }
    }

    public GameObject BugPrefab
    {
        get { return bugPrefab; }
    }

    public int BugPoolSize
    {
        get { return bugPoolSize; }
    }

    public ObjectPool LeaderPool
    {
        get { return leaderPool; }
        set { leaderPool = value; }
    }

    public ObjectPool BugPool
    {
        get { return bugPool; }
        set { bugPool = value; }
    }

    /// <summary>
    /// Reads both prefab names, so leaderPrefab and bugPrefab must be assigned before this is
    /// called.
    /// </summary>
    public override string ToString()
    {
		return string.Format("[Enemy] type:{0}, rank{1}, leader:{2}, bug:{3}, group probablity:{4}", 
		                     type, rank, leaderPrefab.name, bugPrefab.name, groupProbablity);
    }
}
