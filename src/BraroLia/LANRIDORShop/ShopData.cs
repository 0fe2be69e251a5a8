using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroLia.LANRIDORShop
{
    /// <summary>
    /// One row of the "shop_items" sheet.
    /// </summary>
    [Serializable]
    public class ItemBalanceSerialized
    {
        public string name;
        public int cost;
    }

    public class ItemBalance
    {
        public string name;
        public int cost;

        public ItemBalance(ItemBalanceSerialized balance)
        {
            name = balance.name;
            cost = balance.cost;
        }
    }

    /// <summary>
    /// A "shop_skills" row: [baseValue, values...].
    /// </summary>
    public class SkillBalance
    {
        public string name;
        public int baseValue;
        public List<int> values;

        public SkillBalance(string name, List<int> row)
        {
            this.name = name;
            baseValue = row.Count > 0 ? row[0] : 0;
            values = row.Skip(1).ToList();
        }
    }

    /// <summary>
    /// A "shop_characters" row: [cost]. varCost names the variable that shows the cost and
    /// varHasCharacter the PlayerPrefs key of ownership.
    /// </summary>
    public class CharacterBalance
    {
        public string name;
        public int cost;
        public string varCost;
        public string varHasCharacter;

        public CharacterBalance(string name, List<int> row)
        {
            this.name = name;
            cost = row.Count > 0 ? row[0] : 0;
            varCost = "%" + name.ToUpper() + "_COST%";
            varHasCharacter = "Character_" + name + "_bought";
        }
    }

    public class CharacterSkill
    {
    }
}
