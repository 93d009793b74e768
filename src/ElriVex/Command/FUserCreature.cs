/*
 * Creature owned by the user, with its stats, skills, candy and improvement costs, evolutions and
 * defender flags. The helper methods derive state from hp, totalHp and isArenaDefender, and
 * GetCandyCount reads the stock for candyType out of an FAvaUpdate. ReadExternal and WriteExternal
 * move all 26 fields in one fixed order; a new field has to go at the same position in both.
 */
using System;
using System.Collections.Generic;
using ElriVex.Component.Localization;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FUserCreature : FObject
    {
        public string id;
        /// <summary>
        /// GetDisplayName passes this enum's name, together with alias, to
        /// LocalizedTitles.Creature.
        /// </summary>
        public CreatureType name;
        public string alias;
        public int level;
        public int group;
        public bool isAttacker;
        public int cp;
        public int baseCp;
        public int attackValue;
        public int staminaValue;
        public float hp;
        public float totalHp;
        public ElementType elementType;
        public string mainSkill;
        public float mainSkillDps;
        public float mainSkillEps;
        public string chargedSkill;
        public float chargedSkillDps;
        public int chargedSegments;
        /// <summary>
        /// Kept apart from name, so the candy stock is looked up under this type, which may differ
        /// from the creature's own.
        /// </summary>
        public CreatureType candyType;
        public bool improvable;
        public int improveCandiesCost;
        public int improveDustCost;
        /// <summary>
        /// Maps each creature type this one can evolve into to an int; like every dynamic object it
        /// may come back null.
        /// </summary>
        public Dictionary<CreatureType, int> possibleEvolutions;
        public bool isArenaDefender;
        public bool isLibraryDefender;

        public String GetDisplayName()
        {
            return LocalizedTitles.Creature(alias, name.ToString());
        }

        public bool IsDead()
        {
            // A creature at exactly 0 hp, or below, counts as dead.
            return hp <= 0;
        }

        /// <summary>
        /// A dead creature is not damaged: it needs resurrection, not healing.
        /// </summary>
        public bool IsDamaged()
        {
            // With totalHp 100 this gives false at hp 0, true at hp 40 and false at hp 100.
            return !IsDead() && hp < totalHp;
        }

        /// <summary>
        /// Arena and library defenders stay at their building, so they can neither fight nor be
        /// placed again.
        /// </summary>
        public bool CanAttack()
        {
            // Needs hp above 0 and isArenaDefender unset; CanDefend below applies the same two
            // tests.
            return !IsDead() && !isArenaDefender;
        }

        public bool CanDefend()
        {
            return !IsDead() && !isArenaDefender;
        }

        public bool CanBeConvertedToCandies()
        {
            // Only the arena flag matters here, so a dead creature can still be converted.
            return !isArenaDefender;
        }

        public int GetCandyCount(FAvaUpdate avaUpdate)
        {
            int count;
            // Gives 0 when the candies map is null or has no entry for candyType; with candies
            // {candyType: 12} it gives 12.
            return avaUpdate.candies != null && avaUpdate.candies.TryGetValue(candyType, out count) ? count : 0;
        }

        public void ReadExternal(FInputStream stream)
        {
            // Reads in exactly the order WriteExternal writes; the three enums come through
            // ReadEnum with their type, and possibleEvolutions as a dynamic object.
            id = stream.ReadUtfString();
            name = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            alias = stream.ReadUtfString();
            level = stream.ReadInt32();
            group = stream.ReadInt32();
            isAttacker = stream.ReadBoolean();
            cp = stream.ReadInt32();
            baseCp = stream.ReadInt32();
            attackValue = stream.ReadInt32();
            staminaValue = stream.ReadInt32();
            hp = stream.ReadFloat();
            totalHp = stream.ReadFloat();
            elementType = (ElementType)stream.ReadEnum(typeof(ElementType));
            mainSkill = stream.ReadUtfString();
            mainSkillDps = stream.ReadFloat();
            mainSkillEps = stream.ReadFloat();
            chargedSkill = stream.ReadUtfString();
            chargedSkillDps = stream.ReadFloat();
            chargedSegments = stream.ReadInt32();
            candyType = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            improvable = stream.ReadBoolean();
            improveCandiesCost = stream.ReadInt32();
            improveDustCost = stream.ReadInt32();
            possibleEvolutions = (Dictionary<CreatureType, int>)stream.ReadDynamicObject();
            isArenaDefender = stream.ReadBoolean();
            isLibraryDefender = stream.ReadBoolean();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(id);
            stream.WriteEnum(name);
            stream.WriteUtfString(alias);
            stream.WriteInt32(level);
            stream.WriteInt32(group);
            stream.WriteBoolean(isAttacker);
            stream.WriteInt32(cp);
            stream.WriteInt32(baseCp);
            stream.WriteInt32(attackValue);
            stream.WriteInt32(staminaValue);
            stream.WriteFloat(hp);
            stream.WriteFloat(totalHp);
            stream.WriteEnum(elementType);
            stream.WriteUtfString(mainSkill);
            stream.WriteFloat(mainSkillDps);
            stream.WriteFloat(mainSkillEps);
            stream.WriteUtfString(chargedSkill);
            stream.WriteFloat(chargedSkillDps);
            stream.WriteInt32(chargedSegments);
            stream.WriteEnum(candyType);
            stream.WriteBoolean(improvable);
            stream.WriteInt32(improveCandiesCost);
            stream.WriteInt32(improveDustCost);
            stream.WriteDynamicObject(possibleEvolutions);
            stream.WriteBoolean(isArenaDefender);
            stream.WriteBoolean(isLibraryDefender);
        }
    }
}
