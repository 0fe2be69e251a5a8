/*
 * Holds the shop's balance tables in a lazily created singleton. Item rows come from a serialized
 * array, and skill and character rows come from sheet tables keyed by row name. Each Init method
 * replaces its list outright, so calling it again discards the earlier rows. The skill lookups
 * scan the list by name and return 0 for an unknown name. IsInited reflects only the character
 * table, so it says nothing about whether items or skills were loaded.
 */
using EVLATO.LANRIDORCloud;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroLia.LANRIDORShop
{
    /// <summary>
    /// Singleton holding the balance tables. IsInited turns true only in InitCharactersBalance.
    /// </summary>
    public class LANRIDORShopBalance
    {
        private static LANRIDORShopBalance instance;
        public static LANRIDORShopBalance Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LANRIDORShopBalance();
                }
                return instance;
            }
        }

        private LANRIDORShopBalance()
        {
            IsInited = false;
        }

        public bool IsInited
        {
            get;
            private set;
        }

        public List<ItemBalance> items;
        /// <summary>
        /// Builds one ItemBalance per serialized entry, in array order. A null array throws on
        /// Length.
        /// </summary>
        public void InitItemsBalance(ItemBalanceSerialized[] balance)
        {
            items = new List<ItemBalance>();
            for (int i = 0; i < balance.Length; i++)
            {
                items.Add(new ItemBalance(balance[i]));
            }
        }

        public List<SkillBalance> skills;

        /// <summary>
        /// Rows are added in balance.rowNames order, and each row name is passed with its row to
        /// SkillBalance.
        /// </summary>
        public void InitSkillsBalance(SheetTable<int> balance)
        {
            skills = new List<SkillBalance>();
            foreach (var sRowName in balance.rowNames)
            {
                skills.Add(new SkillBalance(sRowName, balance.GetRow(sRowName)));
            }
        }

        public List<CharacterBalance> characters;

        /// <summary>
        /// The table is rebuilt first and IsInited is set only after every row is added, so a row
        /// that throws leaves IsInited unchanged.
        /// </summary>
        public void InitCharactersBalance(SheetTable<int> balance)
        {
            characters = new List<CharacterBalance>();
            foreach (var sRowName in balance.rowNames)
            {
                characters.Add(new CharacterBalance(sRowName, balance.GetRow(sRowName)));
            }
            IsInited = true;
        }

        public CharacterSkill GetCharacterSkill(string characterName, string skillName)
        {
            return null;
        }

        /// <summary>
        /// Level 0 or below returns baseValue, 1..Count returns values[level - 1], and anything
        /// higher returns 0. With 5 values, level 3 returns values[2]. Needs InitSkillsBalance
        /// first, or skills is null.
        /// </summary>
        public int GetSkillValue(string skillName, int level)
        {
            // The first skill with a matching name decides the result. If no name matches, the
            // loop ends and 0 is returned.
            foreach (SkillBalance skill in skills)
            {
                if (skill.name == skillName)
                {
                    if (level <= 0)
                    {
                        return skill.baseValue;
                    }
                    else if (level <= skill.values.Count)
                    {
                        return skill.values[level - 1];
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike GetSkillValue, level indexes values directly without the minus one. With 5
        /// values, level 0 returns values[0], level 4 returns values[4], and level 5 or more
        /// returns 0, which marks the last level as having no further cost. An unknown skill name
        /// also returns 0.
        /// </summary>
        public int GetSkillCost(string skillName, int level)
        {
            foreach (SkillBalance skill in skills)
            {
                if (skill.name == skillName)
                {
                    return level >= skill.values.Count ? 0 : skill.values[level];
                }
            }
            return 0;
        }
    }
}
