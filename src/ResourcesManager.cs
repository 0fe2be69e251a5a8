/*
 * Holds the balance numbers for a duel between the player and the AI, plus both sides' live health
 * and stamina pools. ParseResourceSetup loads named values into per-move tables and per-level
 * factors, and NewRound turns each side's Fighter.Stats into its FighterResource using those
 * factors and records the starting values as maxima. The attack, block, stamina and dodge methods
 * read the move tables and the attacker's modifiers to change the defender's pools, playing sounds
 * through SoundManager. Update regenerates and applies bleed each frame while a round is on, and
 * the getters report pools as fractions of the maxima.
 */
using System.Linq;
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    /// <summary>
    /// Filled on first access to Instance, not in Awake.
    /// </summary>
    private static ResourcesManager _instance;
    /// <summary>
    /// Written in place by CreateResourceFromStats on every NewRound, then mutated by the damage,
    /// block, stamina and regeneration code.
    /// </summary>
    public FighterResource resourceP1;
    public FighterResource resourceAI;

    /// <summary>
    /// Overwritten by ParseResourceSetup, which rounds the loaded float to the nearest int.
    /// </summary>
    [Header("Round Balance")]
    public int roundTime;

    /// <summary>
    /// Cost and effect of one attack: stamina paid by the attacker, the breaker pressure it puts on
    /// a block, and the base damage it deals.
    /// </summary>
    [System.Serializable]
    public struct MoveValues
    {
        public float staminaCost;
        public float breakerValue;
        public float damageValue;

        /// <summary>
        /// Lets a three-element array be assigned directly, with index 0 as stamina, 1 as breaker
        /// and 2 as damage, so {25, 25, 20} gives an upper attack costing 25 stamina. A shorter
        /// array throws IndexOutOfRangeException, and any extra elements are ignored.
        /// </summary>
        public static implicit operator MoveValues(float[] source)
        {
            return new MoveValues
            {
                staminaCost = source[0],
                breakerValue = source[1],
                damageValue = source[2]
            };
        }
    }

    /// <summary>
    /// One table per stance and weight, chosen by the ForAttack helpers; Upper and Lower map to
    /// their own tables and every other stance maps to the normal table.
    /// </summary>
    private MoveValues upperAttack;
    private MoveValues normalAttack;
    private MoveValues lowerAttack;
    private MoveValues upperAttackHeavy;
    private MoveValues normalAttackHeavy;
    private MoveValues lowerAttackHeavy;

    private float dodgeStaminaCost;

    /// <summary>
    /// Each pair below is used as base + stat × forLevel in CreateResourceFromStats. Armor, weapon
    /// and breaker have only a per-level factor and no base.
    /// </summary>
    private float healthBase;
    private float healthForLevel;
    private float staminaBase;
    private float staminaForLevel;
    private float staminaRegenPerSecond;
    private float healthRegenBase;
    private float healthRegenPerSecondForLevel;
    private float bleedDamageBase;
    private float bleedDamageForLevel;
    private float bleedChanceBase;
    private float bleedChanceForLevel;
    private float bleedDuration;
    private float armorDamageForLevel;
    private float weaponDamageForLevel;
    private float critDamageModifier;
    private float critChanceBase;
    private float critChanceForLevel;
    private float breakerPointsForLevel;

    /// <summary>
    /// Gates Update. It is set by NewRound and cleared by StopRound, and it does not affect the
    /// damage or stamina methods.
    /// </summary>
    private bool isRoundOn;
    /// <summary>
    /// Stats from the last NewRound call, reused by the parameterless overload.
    /// </summary>
    private Fighter.Stats statsCacheP1;
    private Fighter.Stats statsCacheAI;
    /// <summary>
    /// Starting pools recorded by NewRound. They cap regeneration and are the divisors of the
    /// fraction getters.
    /// </summary>
    private float maxHealthP1;
    private float maxStaminaP1;
    private float maxHealthAI;
    private float maxStaminaAI;

    /// <summary>
    /// Once a non-default setup has been parsed, later attempts to parse the default array are
    /// ignored.
    /// </summary>
    private bool onlineSetupLoaded = false;

    /// <summary>
    /// Each entry is looked up by exact name in ParseResourceSetup, so every name here must stay
    /// spelled the same as there.
    /// </summary>
    private ResourceSetup[] defaultResourceSetup = new ResourceSetup[] {
        new ResourceSetup("roundTime", 120),
        new ResourceSetup("upperAttack_staminaCost", 25),
        new ResourceSetup("upperAttack_breakerValue", 25),
        new ResourceSetup("upperAttack_damageValue", 20),
        new ResourceSetup("normalAttack_staminaCost", 20),
        new ResourceSetup("normalAttack_breakerValue", 15),
        new ResourceSetup("normalAttack_damageValue", 25),
        new ResourceSetup("lowerAttack_staminaCost", 15),
        new ResourceSetup("lowerAttack_breakerValue", 20),
        new ResourceSetup("lowerAttack_damageValue", 15),
        new ResourceSetup("upperAttackHeavy_staminaCost", 50),
        new ResourceSetup("upperAttackHeavy_breakerValue", 37.5f),
        new ResourceSetup("upperAttackHeavy_damageValue", 30),
        new ResourceSetup("normalAttackHeavy_staminaCost", 40),
        new ResourceSetup("normalAttackHeavy_breakerValue", 22.5f),
        new ResourceSetup("normalAttackHeavy_damageValue", 37.5f),
        new ResourceSetup("lowerAttackHeavy_staminaCost", 30),
        new ResourceSetup("lowerAttackHeavy_breakerValue", 30),
        new ResourceSetup("lowerAttackHeavy_damageValue", 22.5f),
        new ResourceSetup("dodgeStaminaCost", 25),
        new ResourceSetup("healthBase", 100),
        new ResourceSetup("healthForLevel", 5),
        new ResourceSetup("staminaBase", 100),
        new ResourceSetup("staminaForLevel", 5),
        new ResourceSetup("staminaRegenPerSecond", 5),
        new ResourceSetup("healthRegenBase", 0),
        new ResourceSetup("healthRegenPerSecondForLevel", 0.5f),
        new ResourceSetup("bleedDamageBase", 0),
        new ResourceSetup("bleedDamageForLevel", 0.5f),
        new ResourceSetup("bleedChanceBase", 10),
        new ResourceSetup("bleedChanceForLevel", 0),
        new ResourceSetup("bleedDuration", 99999),
        new ResourceSetup("armorDamageForLevel", 1),
        new ResourceSetup("weaponDamageForLevel", 0.5f),
        new ResourceSetup("critDamageModifier", 1.5f),
        new ResourceSetup("critChanceBase", 1),
        new ResourceSetup("critChanceForLevel", 0.5f),
        new ResourceSetup("breakerPointsForLevel", 0.5f)
    };

    /// <summary>
    /// Looks up the scene object with FindObjectOfType the first time it is read, and stays null if
    /// none exists.
    /// </summary>
    public static ResourcesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ResourcesManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // Loads the built-in defaults unless an online setup was already applied.
        ParseResourceSetup (defaultResourceSetup);
    }

    public void ParseResourceSetup(ResourceSetup[] source)
    {
        // This is a reference comparison. A separate array with the same contents as the defaults
        // counts as an online setup and sets the flag.
        if (source == defaultResourceSetup && onlineSetupLoaded) {
            return;
        }

        // First throws InvalidOperationException when a name is missing, which leaves the fields
        // assigned before it with their new values and the flag unchanged. With duplicate names,
        // the earliest entry wins, and entry order otherwise does not matter.
        roundTime = Mathf.RoundToInt(source.First(p => p.name == "roundTime").value);
        // The array goes through the implicit operator, so the three lookups must stay in stamina,
        // breaker, damage order.
        upperAttack = new float[] { source.First(p => p.name == "upperAttack_staminaCost").value, source.First(p => p.name == "upperAttack_breakerValue").value, source.First(p => p.name == "upperAttack_damageValue").value };
        normalAttack = new float[] { source.First(p => p.name == "normalAttack_staminaCost").value, source.First(p => p.name == "normalAttack_breakerValue").value, source.First(p => p.name == "normalAttack_damageValue").value };
        lowerAttack = new float[] { source.First(p => p.name == "lowerAttack_staminaCost").value, source.First(p => p.name == "lowerAttack_breakerValue").value, source.First(p => p.name == "lowerAttack_damageValue").value };
        upperAttackHeavy = new float[] { source.First(p => p.name == "upperAttackHeavy_staminaCost").value, source.First(p => p.name == "upperAttackHeavy_breakerValue").value, source.First(p => p.name == "upperAttackHeavy_damageValue").value };
        normalAttackHeavy = new float[] { source.First(p => p.name == "normalAttackHeavy_staminaCost").value, source.First(p => p.name == "normalAttackHeavy_breakerValue").value, source.First(p => p.name == "normalAttackHeavy_damageValue").value };
        lowerAttackHeavy = new float[] { source.First(p => p.name == "lowerAttackHeavy_staminaCost").value, source.First(p => p.name == "lowerAttackHeavy_breakerValue").value, source.First(p => p.name == "lowerAttackHeavy_damageValue").value };
        dodgeStaminaCost = source.First(p => p.name == "dodgeStaminaCost").value;
        healthBase = source.First(p => p.name == "healthBase").value;
        healthForLevel = source.First(p => p.name == "healthForLevel").value;
        staminaBase = source.First(p => p.name == "staminaBase").value;
        staminaForLevel = source.First(p => p.name == "staminaForLevel").value;
        staminaRegenPerSecond = source.First(p => p.name == "staminaRegenPerSecond").value;
        healthRegenBase = source.First(p => p.name == "healthRegenBase").value;
        healthRegenPerSecondForLevel = source.First(p => p.name == "healthRegenPerSecondForLevel").value;
        bleedDamageBase = source.First(p => p.name == "bleedDamageBase").value;
        bleedDamageForLevel = source.First(p => p.name == "bleedDamageForLevel").value;
        bleedChanceBase = source.First(p => p.name == "bleedChanceBase").value;
        bleedChanceForLevel = source.First(p => p.name == "bleedChanceForLevel").value;
        bleedDuration = source.First(p => p.name == "bleedDuration").value;
        armorDamageForLevel = source.First(p => p.name == "armorDamageForLevel").value;
        weaponDamageForLevel = source.First(p => p.name == "weaponDamageForLevel").value;
        critDamageModifier = source.First(p => p.name == "critDamageModifier").value;
        critChanceBase = source.First(p => p.name == "critChanceBase").value;
        critChanceForLevel = source.First(p => p.name == "critChanceForLevel").value;
        breakerPointsForLevel = source.First(p => p.name == "breakerPointsForLevel").value;

        // Marks any array other than the default one as an online setup, so a later default parse
        // returns early.
        if (source != defaultResourceSetup) {
            onlineSetupLoaded = true;
        }
    }

    /// <summary>
    /// Example with the defaults: a health stat of 4 gives 100 + 4 × 5 = 120 health, and an armor
    /// stat of 3 gives an armor modifier of 3. The single bleed stat drives both bleed chance and
    /// bleed damage.
    /// </summary>
    private void CreateResourceFromStats(Fighter.Stats stats, FighterResource target)
    {
        target.health = healthBase + stats.health * healthForLevel;
        target.stamina = staminaBase + stats.endurance * staminaForLevel;
        target.healthRegenFactor = healthRegenBase + stats.regeneration * healthRegenPerSecondForLevel;
        target.bleedChance = bleedChanceBase + stats.bleed * bleedChanceForLevel;
        target.bleedDamage = bleedDamageBase + stats.bleed * bleedDamageForLevel;
        target.armorModifier = stats.armor * armorDamageForLevel;
        target.weaponModifier = stats.weapon * weaponDamageForLevel;
        target.critChance = critChanceBase + stats.crit * critChanceForLevel;
        target.breakerModifier = stats.breaker * breakerPointsForLevel;
    }

    /// <summary>
    /// Example with the defaults: a heavy Lower attack returns 22.5, and a light attack in any
    /// stance other than Upper or Lower returns 25.
    /// </summary>
    private float DamageForAttack(StanceType stance, bool heavyAttack)
    {
        if (heavyAttack)
        {
            return stance == StanceType.Upper
                ? upperAttackHeavy.damageValue
                : stance == StanceType.Lower
                    ? lowerAttackHeavy.damageValue
                    : normalAttackHeavy.damageValue;
        }
        return stance == StanceType.Upper
            ? upperAttack.damageValue
            : stance == StanceType.Lower
                ? lowerAttack.damageValue
                : normalAttack.damageValue;
    }

    /// <summary>
    /// Uses the same stance and weight selection as DamageForAttack, but reads the attacker's
    /// stamina cost.
    /// </summary>
    private float StaminaForAttack(StanceType stance, bool heavyAttack)
    {
        if (heavyAttack)
        {
            return stance == StanceType.Upper
                ? upperAttackHeavy.staminaCost
                : stance == StanceType.Lower
                    ? lowerAttackHeavy.staminaCost
                    : normalAttackHeavy.staminaCost;
        }
        return stance == StanceType.Upper
            ? upperAttack.staminaCost
            : stance == StanceType.Lower
                ? lowerAttack.staminaCost
                : normalAttack.staminaCost;
    }

    /// <summary>
    /// Uses the same selection, but reads the amount of stamina a blocking defender must pay.
    /// </summary>
    private float BreakerForAttack(StanceType stance, bool heavyAttack)
    {
        if (heavyAttack)
        {
            return stance == StanceType.Upper
                ? upperAttackHeavy.breakerValue
                : stance == StanceType.Lower
                    ? lowerAttackHeavy.breakerValue
                    : normalAttackHeavy.breakerValue;
        }
        return stance == StanceType.Upper
            ? upperAttack.breakerValue
            : stance == StanceType.Lower
                ? lowerAttack.breakerValue
                : normalAttack.breakerValue;
    }

    /// <summary>
    /// Damage is the move's base plus the AI's weapon modifier, then multiplied on a crit, then
    /// reduced by P1's armor. Example: light normal 25 + weapon 2 = 27, crit × 1.5 = 40.5, armor 3
    /// leaves 37.5. Health at exactly 0 reports as not alive.
    /// </summary>
    public void ApplyDamageToP1(StanceType stance, bool heavyAttack, out bool stillAlive)
    {
        float damage = DamageForAttack (stance, heavyAttack);
        damage += resourceAI.weaponModifier;
        // Both arguments are ints, so Random.Range returns 0 to 99. A crit chance of 1 succeeds on
        // a roll of 0 only (1%), a chance of 0 never succeeds, and a chance of 100 or more always
        // does.
        if (resourceAI.critChance > Random.Range (0, 100)) {
            damage *= critDamageModifier;
            SoundManager.Instance.PlaySound (SoundManager.Instance.crit, SoundManager.Instance.enemyVolume);
        }
        damage -= resourceP1.armorModifier;
        // Bleed is rolled independently of the crit and needs positive bleed damage. A new bleed
        // restarts the timer, so repeated bleeds extend the duration rather than stacking damage.
        if (resourceAI.bleedChance > Random.Range (0, 100) && resourceAI.bleedDamage > 0) {
            resourceP1.isBleeding = true;
            resourceP1.bleedTimer = 0.0f;
            SoundManager.Instance.PlaySound (SoundManager.Instance.blood, 1.0f);
        }
        // When armor exceeds the damage, the result is at or below zero and is ignored, so a hit
        // never adds health.
        if (damage > 0f) {
            resourceP1.health -= damage;
        }
        SoundManager.Instance.PlaySound (SoundManager.Instance.hit, 1.0f);
        stillAlive = resourceP1.health > 0;
    }

    /// <summary>
    /// Mirrors ApplyDamageToP1 with the roles swapped. P1's modifiers feed the damage, and AI-side
    /// sounds use enemyVolume.
    /// </summary>
    public void ApplyDamageToAI(StanceType stance, bool heavyAttack, out bool stillAlive)
    {
        float damage = DamageForAttack(stance, heavyAttack);
        damage += resourceP1.weaponModifier;
        if (resourceP1.critChance > Random.Range(0, 100))
        {
            damage *= critDamageModifier;
            SoundManager.Instance.PlaySound(SoundManager.Instance.crit, 1.0f);
        }
        damage -= resourceAI.armorModifier;
        if (resourceP1.bleedChance > Random.Range(0, 100) && resourceP1.bleedDamage > 0)
        {
            resourceAI.isBleeding = true;
            resourceAI.bleedTimer = 0.0f;
            SoundManager.Instance.PlaySound(SoundManager.Instance.blood, SoundManager.Instance.enemyVolume);
        }
        if (damage > 0f)
        {
            resourceAI.health -= damage;
        }
        SoundManager.Instance.PlaySound(SoundManager.Instance.hit, SoundManager.Instance.enemyVolume);
        stillAlive = resourceAI.health > 0;
    }

    /// <summary>
    /// A block holds if P1's stamina covers the move's breaker value plus the AI's breaker
    /// modifier. P1 then pays that stamina and takes no damage. Otherwise stamina drops to 0 and P1
    /// takes half the usual post-armor damage, with no bleed roll. Example: heavy upper 37.5 + 2 =
    /// 39.5 against 30 stamina breaks the block.
    /// </summary>
    public void ProcessBlockForP1(StanceType stance, bool heavyAttack, out bool stillAlive)
    {
        float breaker = BreakerForAttack(stance, heavyAttack);
        breaker += resourceAI.breakerModifier;
        if (resourceP1.stamina >= breaker)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.block, 1.0f);
            resourceP1.stamina -= breaker;
        }
        else
        {
            resourceP1.stamina = 0.0f;
            float damage = DamageForAttack(stance, heavyAttack);
            damage += resourceAI.weaponModifier;
            if (resourceAI.critChance > Random.Range(0, 100))
            {
                damage *= critDamageModifier;
                SoundManager.Instance.PlaySound(SoundManager.Instance.crit, SoundManager.Instance.enemyVolume);
            }
            damage -= resourceP1.armorModifier;
            // Halving happens after armor, so (30 + 2 − 3) / 2 gives 14.5 rather than subtracting
            // armor from an already halved value.
            damage /= 2;
            SoundManager.Instance.PlaySound(SoundManager.Instance.hitThroughBlock, 1.0f);
            if (damage > 0f)
            {
                resourceP1.health -= damage;
            }
        }        
        // Reported on both paths, so a held block reports whatever health P1 already had.
        stillAlive = resourceP1.health > 0;
    }

    /// <summary>
    /// Mirrors ProcessBlockForP1 with the AI defending and P1's weapon, crit and breaker modifiers
    /// applied.
    /// </summary>
    public void ProcessBlockForAI(StanceType stance, bool heavyAttack, out bool stillAlive)
    {
        float breaker = BreakerForAttack(stance, heavyAttack);
        breaker += resourceP1.breakerModifier;
        if (resourceAI.stamina >= breaker)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.block, 1.0f);
            resourceAI.stamina -= breaker;
        }
        else
        {
            resourceAI.stamina = 0.0f;
            float damage = DamageForAttack(stance, heavyAttack);
            damage += resourceP1.weaponModifier;
            if (resourceP1.critChance > Random.Range(0, 100))
            {
                damage *= critDamageModifier;
                SoundManager.Instance.PlaySound(SoundManager.Instance.crit, 1.0f);
            }
            damage -= resourceAI.armorModifier;
            damage /= 2;
            SoundManager.Instance.PlaySound(SoundManager.Instance.hitThroughBlock, SoundManager.Instance.enemyVolume);
            if (damage > 0f)
            {
                resourceAI.health -= damage;
            }
        }
        stillAlive = resourceAI.health > 0;
    }

    /// <summary>
    /// Only checks the cost and spends nothing. A cost exactly equal to current stamina counts as
    /// enough.
    /// </summary>
    public bool IsEnoughStaminaForAttackP1(StanceType stance, bool heavyAttack)
    {
        return resourceP1.stamina >= StaminaForAttack(stance, heavyAttack);
    }

    public bool IsEnoughStaminaForAttackAI(StanceType stance, bool heavyAttack)
    {
        return resourceAI.stamina >= StaminaForAttack(stance, heavyAttack);
    }

    /// <summary>
    /// Does nothing when stamina is short and does not report this, so callers must use the
    /// IsEnough check to learn whether the attack was affordable.
    /// </summary>
    public void UseStaminaForAttackP1(StanceType stance, bool heavyAttack)
    {
        if (IsEnoughStaminaForAttackP1(stance, heavyAttack))
        {
            resourceP1.stamina -= StaminaForAttack(stance, heavyAttack);
        }
    }

    public void UseStaminaForAttackAI(StanceType stance, bool heavyAttack)
    {
        if (IsEnoughStaminaForAttackAI(stance, heavyAttack))
        {
            resourceAI.stamina -= StaminaForAttack(stance, heavyAttack);
        }
    }

    /// <summary>
    /// Uses one flat dodge cost for both sides, with no per-level scaling.
    /// </summary>
    public bool IsEnoughStaminaForDodgeP1()
    {
        return resourceP1.stamina >= dodgeStaminaCost;
    }

    public bool IsEnoughStaminaForDodgeAI()
    {
        return resourceAI.stamina >= dodgeStaminaCost;
    }

    /// <summary>
    /// Like the attack version, spending is skipped silently when stamina is below the cost.
    /// </summary>
    public void UseStaminaForDodgeP1()
    {
        if (IsEnoughStaminaForDodgeP1())
        {
            resourceP1.stamina -= dodgeStaminaCost;
        }
    }

    public void UseStaminaForDodgeAI()
    {
        if (IsEnoughStaminaForDodgeAI())
        {
            resourceAI.stamina -= dodgeStaminaCost;
        }
    }

    /// <summary>
    /// Resources are built first so the maxima read below equal each side's starting health and
    /// stamina. Bleed state is cleared only after that, so no bleed carries over into the new
    /// round.
    /// </summary>
    public void NewRound(Fighter.Stats statsP1, Fighter.Stats statsAI)
    {
        CreateResourceFromStats(statsP1, resourceP1);
        CreateResourceFromStats(statsAI, resourceAI);
        
        statsCacheP1 = statsP1;
        statsCacheAI = statsAI;
        
        maxHealthP1 = resourceP1.health;
        maxStaminaP1 = resourceP1.stamina;
        maxHealthAI = resourceAI.health;
        maxStaminaAI = resourceAI.stamina;

        resourceP1.isBleeding = false;
        resourceP1.bleedTimer = 0.0f;
        resourceAI.isBleeding = false;
        resourceAI.bleedTimer = 0.0f;
        
        isRoundOn = true;
    }

    /// <summary>
    /// Rebuilds both sides from the last stats passed in, for example after a setup change or to
    /// restart a round.
    /// </summary>
    public void NewRound()
    {
        NewRound(statsCacheP1, statsCacheAI);
    }

    /// <summary>
    /// Only halts regeneration and bleed in Update. The damage and block methods still change the
    /// pools afterwards.
    /// </summary>
    public void StopRound()
    {
        isRoundOn = false;
    }

    /// <summary>
    /// Runs every frame while a round is on. Example: at 5 stamina per second and 60 frames per
    /// second, each frame adds about 0.083, capped at the round's maximum.
    /// </summary>
    void Update()
    {
        if (!isRoundOn)
        {
            return;
        }
        
        // Regeneration
        resourceP1.health = Mathf.Min(maxHealthP1, resourceP1.health + resourceP1.healthRegenFactor * Time.deltaTime);
        // Health regeneration uses each side's own factor, while stamina uses the shared
        // per-second rate.
        resourceAI.health = Mathf.Min(maxHealthAI, resourceAI.health + resourceAI.healthRegenFactor * Time.deltaTime);
        resourceP1.stamina = Mathf.Min(maxStaminaP1, resourceP1.stamina + staminaRegenPerSecond * Time.deltaTime);
        resourceAI.stamina = Mathf.Min(maxStaminaAI, resourceAI.stamina + staminaRegenPerSecond * Time.deltaTime);

        // Bleed
        if (resourceP1.isBleeding)
        {
            // Bleed uses the opponent's bleed damage and runs after regeneration in the same
            // frame, so regeneration can offset it.
            resourceP1.health -= resourceAI.bleedDamage * Time.deltaTime;
            // Triggers only below zero, not at exactly zero, and calls BattleManager on every
            // frame that health stays below zero while bleeding continues and the round is on.
            if (resourceP1.health < 0f)
            {
                BattleManager.Instance.BleedDeathP1();
            }
            // The timer is compared after adding the frame time, so bleeding ends on the first
            // frame its total exceeds bleedDuration.
            resourceP1.bleedTimer += Time.deltaTime;
            if (resourceP1.bleedTimer > bleedDuration)
            {
                resourceP1.isBleeding = false;
            }
        }
        if (resourceAI.isBleeding)
        {
            // Mirrors the P1 bleed step, using P1's bleed damage against the AI.
            resourceAI.health -= resourceP1.bleedDamage * Time.deltaTime;
            if (resourceAI.health < 0f)
            {
                BattleManager.Instance.BleedDeathAI();
            }
            resourceAI.bleedTimer += Time.deltaTime;
            if (resourceAI.bleedTimer > bleedDuration)
            {
                resourceAI.isBleeding = false;
            }
        }
    }

    /// <summary>
    /// Example: 60 of a 120 maximum returns 0.5. Negative health from bleed clamps to 0.
    /// </summary>
    public float GetHealthP1()
    {
        return Mathf.Clamp01(resourceP1.health / maxHealthP1);
    }

    public float GetHealthAI()
    {
        return Mathf.Clamp01(resourceAI.health / maxHealthAI);
    }

    /// <summary>
    /// Stamina fractions use the maxima captured at the last NewRound.
    /// </summary>
    public float GetStaminaP1()
    {
        return Mathf.Clamp01(resourceP1.stamina / maxStaminaP1);
    }

    public float GetStaminaAI()
    {
        return Mathf.Clamp01(resourceAI.stamina / maxStaminaAI);
    }

    /// <summary>
    /// Reflects bleed set by a hit and cleared by timeout or by NewRound.
    /// </summary>
    public bool IsBleedingP1()
    {
        return resourceP1.isBleeding;
    }

    public bool IsBleedingAI()
    {
        return resourceAI.isBleeding;
    }
}
