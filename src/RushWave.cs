/*
 * Parses a comma-separated list of rush entries, each made of four colon-separated fields: an
 * ENEMY_TYPE name, an ENEMY_RANK name, an integer count and a float timing. Each entry becomes a
 * read-only RushEntity. An unknown enum name, a non-number or fewer than four fields throws, and
 * float.Parse follows the current culture.
 */
using System;

public class RushWave
{
    RushEntity[] entities;

    public RushWave(string aWaveDetail)
    {
        string[] waveDetails = aWaveDetail.Split(',');
        entities = new RushEntity[waveDetails.Length];
        for (int i = 0; i < waveDetails.Length; ++i)
        {
            string[] entityDetails = waveDetails[i].Split(':');
            entities[i] = new RushEntity((ENEMY_TYPE)Enum.Parse(typeof(ENEMY_TYPE), entityDetails[0]),
                                       (ENEMY_RANK)Enum.Parse(typeof(ENEMY_RANK), entityDetails[1]),
                                       int.Parse(entityDetails[2]),
                                       float.Parse(entityDetails[3]));
        }
    }

    public RushEntity[] Entities { get { return entities; } }
}

public class RushEntity
{
    ENEMY_TYPE type;
    ENEMY_RANK rank;
    int count;
    float timing;

    public RushEntity(ENEMY_TYPE aType, ENEMY_RANK aRank, int aCount, float aTiming)
    {
        type = aType;
        rank = aRank;
        count = aCount;
        timing = aTiming;
    }

    public ENEMY_TYPE Type { get { return type; } }
    public ENEMY_RANK Rank { get { return rank; } }

    public int Count { get { return count; } }
    public float Timing { get { return timing; } }
}
