/*
 * Keeps the fighter roster: the base fighter prefabs, the player's owned copies restored from
 * PlayerPrefs, and one enemy instance. Awake builds the prices, descriptions and an 8x10 stat-cost
 * table from built-in defaults. Calling the Parse methods later with other arrays replaces that
 * data, and once it has been replaced, passing the defaults again is ignored. MakeEnemy followed
 * by SetEnemyDifficulty builds the opponent, while selectedFighter indexes ownedFighters for the
 * player's side.
 */
using UnityEngine;
using System.Linq;

public class FightersManager : MonoBehaviour
{
    static FightersManager _instance;
    /// <summary>
    /// Searches the scene for the component on first use. If none exists, it returns null and
    /// searches again on the next call.
    /// </summary>
    public static FightersManager         Instance { get { if (_instance == null) _instance = Object.FindObjectOfType<FightersManager>(); return _instance; } }

    [HideInInspector]
    public int[][] statCosts;
    public Fighter[] fightersBase;
    /// <summary>
    /// Parallel to fightersBase by index, where a null slot means the fighter is not owned. It must
    /// already have at least fightersBase.Length elements, because Awake and OwnFighter write to it
    /// by index.
    /// </summary>
    public Fighter[] ownedFighters;
    Fighter         enemyFighter;
    public int      selectedFighter;
    int _displayedFighter;
    /// <summary>
    /// The setter also calls MenuFighters to show the fighter, so assigning even the same value
    /// redraws the menu.
    /// </summary>
    public int      displayedFighter { get { return _displayedFighter; } set { _displayedFighter = value; MenuFighters.Instance.ShowFighter( value); } }

    /// <summary>
    /// Each flag is set once non-default data has been parsed, and from then on it blocks the
    /// defaults from being applied again.
    /// </summary>
    bool            onlineStatsSetupLoaded;
    bool            onlineFightersSetupLoaded;
    bool            onlineFightersDescLoaded;

    StatsPriceSetup[] defaultStatsPriceSetup = new StatsPriceSetup[]
    {
        new StatsPriceSetup( "endurance", 100, 20),
        new StatsPriceSetup( "health", 100, 15),
        new StatsPriceSetup( "regen", 100, 20),
        new StatsPriceSetup( "bleed", 100, 15),
        new StatsPriceSetup( "armor", 100, 15),
        new StatsPriceSetup( "weapon", 100, 20),
        new StatsPriceSetup( "crit", 100, 20),
        new StatsPriceSetup( "breaker", 100, 15)
    };

    FightersPriceSetup[] defaultFightersPriceSetup = new FightersPriceSetup[]
    {
        new FightersPriceSetup( "Ben", 1000),
        new FightersPriceSetup( "Scout", 1000),
        new FightersPriceSetup( "Grim", 1000),
        new FightersPriceSetup( "Bloody Fred", 1000),
        new FightersPriceSetup( "Toyava", 1000),
        new FightersPriceSetup( "Frank", 1000)
    };

    FightersDescriptionSetup[] defaultFightersDescriptionSetup = new FightersDescriptionSetup[]
    {
        new FightersDescriptionSetup( "Ben", "Big and calm. ...for some moment."),
        new FightersDescriptionSetup( "Scout", "Let baseball bat speak!"),
        new FightersDescriptionSetup( "Grim", "Dark and dungerous. Try to get him..."),
        new FightersDescriptionSetup( "Bloody Fred", "Crimson man! Hell yeah!"),
        new FightersDescriptionSetup( "Toyava", "Kriminal one. No words."),
        new FightersDescriptionSetup( "Frank", "Just a simple man. A-ha...")
    };

	void Awake()
    {
        ParseStatsPriceSetup( defaultStatsPriceSetup);
        ParseFightersPriceSetup( defaultFightersPriceSetup);
        ParseFightersDescriptionSetup( defaultFightersDescriptionSetup);
        // A fighter counts as owned only when its "Fighter_<index>_owned" key stores exactly 1. An
        // owned fighter is instantiated as a child of this object.
        for (int i = 0; i<fightersBase.Length; i++)
            if (PlayerPrefs.GetInt("Fighter_" + i.ToString() + "_owned", 0) == 1)
                ownedFighters[i] = Instantiate(fightersBase[i], this.transform, false);
        // Saved stats are restored only for slots the first loop filled, by casting the stored int
        // back to Fighter.Stats.
        for (int i = 0; i<fightersBase.Length; i++)
            if ((ownedFighters[i] != null) && PlayerPrefs.HasKey("Fighter_" + i.ToString() + "_stats"))
                ownedFighters[i].myStats = (Fighter.Stats) PlayerPrefs.GetInt("Fighter_" + i.ToString() + "_stats");
    }

    public void ParseStatsPriceSetup( StatsPriceSetup[] source)
    {
        // This is a reference comparison: only the exact default array is skipped, and only after
        // online data has loaded.
        if((source == defaultStatsPriceSetup) && onlineStatsSetupLoaded) return;
        // Each level's price is start_price + level * per_level. With the endurance defaults of
        // 100 and 20, this gives 100, 120, and so on up to 280 at index 9.
        statCosts = new int[ 8][];
        for( int i = 0; i < 8; i++)
            statCosts[i] = new int[ 10];

        // First throws if a name is absent, so the source must contain all eight stat names. Any
        // extra entries are ignored.
        StatsPriceSetup thisOne = source.First( p => p.name == "endurance");
        for( int i = 0; i < 10; i++)
            statCosts[ 0][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "health");
        for( int i = 0; i < 10; i++)
            statCosts[ 1][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "regen");
        for( int i = 0; i < 10; i++)
            statCosts[ 2][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "bleed");
        for( int i = 0; i < 10; i++)
            statCosts[ 3][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "armor");
        for( int i = 0; i < 10; i++)
            statCosts[ 4][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "weapon");
        for( int i = 0; i < 10; i++)
            statCosts[ 5][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "crit");
        for( int i = 0; i < 10; i++)
            statCosts[ 6][i] = thisOne.start_price + i * thisOne.per_level;

        thisOne = source.First( p => p.name == "breaker");
        for( int i = 0; i < 10; i++)
            statCosts[ 7][i] = thisOne.start_price + i * thisOne.per_level;

        if( source != defaultStatsPriceSetup) onlineStatsSetupLoaded = true;
    }

    public void ParseFightersPriceSetup( FightersPriceSetup[] source)
    {
        if((source == defaultFightersPriceSetup) && onlineFightersSetupLoaded) return;
        foreach( Fighter fighter in fightersBase)
        {
            // Every base fighter needs a source entry matching its myName, or First throws. Prices
            // are written onto the fightersBase entries.
            fighter.price = source.First( p => p.name == fighter.myName).price;
        }

        if( source != defaultFightersPriceSetup) onlineFightersSetupLoaded = true;
    }

    public void ParseFightersDescriptionSetup( FightersDescriptionSetup[] source)
    {
        if((source == defaultFightersDescriptionSetup) && onlineFightersDescLoaded) return;
        foreach( Fighter fighter in fightersBase)
        {
            fighter.myDescription = source.First( p => p.name == fighter.myName).description;
        }

        if( source != defaultFightersDescriptionSetup) onlineFightersDescLoaded = true;
    }

    public void OwnFighter(int id)
    {
        // PlayerPrefs.Save writes the ownership flag to storage right away, before the copy is
        // instantiated.
        PlayerPrefs.SetInt( "Fighter_" + id.ToString() + "_owned", 1);
        PlayerPrefs.Save();
        ownedFighters[ id] = Instantiate( fightersBase[ id], this.transform, false);
    }

    public void MakeEnemy(int id)
    {
        // Only one enemy exists at a time, so the previous enemy's object is destroyed before it
        // is replaced.
        if( enemyFighter != null) Destroy( enemyFighter.gameObject);
        enemyFighter = Instantiate( fightersBase[ id], this.transform, false);
        displayedFighter = id;
    }

    public int GetRecommendedEnemyDifficulty()
    {
        // Averages the stats in groups of 8. A sum from 1 to 8 gives 1, a sum from 9 to 16 gives
        // 2, and a sum of 17 gives 16/8 + 1 = 3. A sum of 0 gives 1, because integer division
        // truncates -1/8 to 0.
        return ((  ownedFighters[selectedFighter].GetSumOfStats()-1)/8) + 1;
    }

    public void SetEnemyDifficulty(int level)
    {
        // Without an enemy, neither the stats nor MainManager's battleDifficulty change.
        if( enemyFighter == null) return;
        MainManager.Instance.battleDifficulty = level;
        // Starts from the base prefab's stats rather than the enemy's current stats, so repeated
        // calls do not stack. Level 1 leaves the base stats unchanged.
        enemyFighter.myStats = fightersBase[ enemyFighter.id].myStats + (level - 1);
    }

    public bool isFemale( int idFighter)
    {
        return fightersBase[ idFighter].isFemale;
    }

    public Fighter.Stats GetPlayerStats()
    {
        return ownedFighters[ selectedFighter].myStats;
    }

    /// <summary>
    /// Requires MakeEnemy to have run first. GetPlayerStats likewise requires the selected fighter
    /// to be owned.
    /// </summary>
    public Fighter.Stats GetEnemyStats()
    {
        return enemyFighter.myStats;
    }
}
