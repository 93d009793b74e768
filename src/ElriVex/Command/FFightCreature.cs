/*
 * Holds one creature's fight state as the server sends it: identity, element matchups, hp, the
 * tuning of its main and charged skills, and its dodge values. Hp and energy then change on the
 * client during the fight. TakeDamage lowers hp and IsDead reads it. Base attacks add energy up to
 * a cap of 100, and charged attacks spend one segment of it. Energy is kept in a private field
 * that is never serialized, so after reading it must be set through SetEnergy or built up by
 * attacks.
 */
using System;
using ElriVex.Component.Localization;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FFightCreature : FObject
    {
        public string id;
        public CreatureType name;
        public string alias;
        public ElementType type;
        /// <summary>
        /// Both nullable matchups go through the dynamic-object path, unlike the plain element
        /// fields.
        /// </summary>
        public ElementType? increasedDmgTo;
        public ElementType? decreasedDmgTo;
        public int cp;
        public int baseCp;
        public float hp;
        public float totalHp;
        public bool attacker;
        public string chargedSkill;
        public float mainSkillDps;
        public float mainSkillSpeed;
        public bool mainSkillAim;
        public SkillQuality mainSkillQuality;
        public float mainSkillAngle;
        public float mainSkillTtl;
        public float chargedSkillDps;
        public float chargedSkillSpeed;
        public bool chargedSkillAim;
        public SkillQuality chargedSkillQuality;
        public float chargedSkillAngle;
        public float chargedSkillTtl;
        public float holdTimeForChargedSkill;
        public float specAttackCoef;
        public float dodgeDamageRatio;
        public float rightElementAttackCoef;
        public float wrongElementAttackCoef;
        /// <summary>
        /// This is the divisor for the size of one segment; a value of zero or below is treated as
        /// 1.
        /// </summary>
        public int energySegments;
        /// <summary>
        /// Energy gained per base attack, added by AddEnergyForBaseAttack.
        /// </summary>
        public int incomingEnergyOnAttack;
        public float dodgeMoveTime;
        public float dodgeAngle;

        /// <summary>
        /// A full bar holds 100 energy, split into energySegments equal segments; one charged
        /// attack costs one segment.
        /// </summary>
        private const int MaxEnergy = 100;
        /// <summary>
        /// Left out of ReadExternal and WriteExternal, so a freshly read creature has 0 energy.
        /// </summary>
        private int _energy;

        public String GetDisplayName()
        {
            return LocalizedTitles.Creature(alias, name.ToString());
        }

        public bool IsDead()
        {
            // Hp of zero or below counts as dead, so a creature read with hp 0 is already dead.
            return hp <= 0;
        }

        /// <summary>
        /// Returns the damage actually applied, which is never more than the hp that was left.
        /// </summary>
        public float TakeDamage(float damage)
        {
            // Damage is limited to the hp that remains. Example: hp 30 and damage 50 apply 30 and
            // leave hp at 0; hp already at -5 applies 0.
            float applied = Math.Min(Math.Max(hp, 0), damage);
            hp -= applied;
            return applied;
        }

        public void SetEnergy(int energy)
        {
            // The value is stored as given, with no clamp; the cap and the floor only apply in the
            // add and spend methods.
            _energy = energy;
        }

        public int GetEnergy()
        {
            return _energy;
        }

        public int GetEnergyInSegment()
        {
            // Integer division by the segment count. Example: 3 segments give 33 each, 4 give 25,
            // and 0 gives 100.
            return MaxEnergy / Math.Max(1, energySegments);
        }

        public void AddEnergyForBaseAttack()
        {
            // Energy is capped at 100. Example: 95 plus an incoming 10 gives 100.
            _energy = Math.Min(MaxEnergy, _energy + incomingEnergyOnAttack);
        }

        public void SpendEnergyOnChargedAttack()
        {
            // Energy never drops below 0 here, even when a segment costs more than what is left.
            _energy = Math.Max(0, _energy - GetEnergyInSegment());
        }

        public bool IsEnoughEnergyForChargedAttack()
        {
            // Example: with 3 segments, 99 energy allows three charged attacks (99, 66, 33) before
            // dropping to 0.
            return _energy >= GetEnergyInSegment();
        }

        /// <summary>
        /// The order must match WriteExternal exactly; the two nullable elements go through the
        /// dynamic-object path.
        /// </summary>
        public void ReadExternal(FInputStream stream)
        {
            id = stream.ReadUtfString();
            name = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            alias = stream.ReadUtfString();
            type = (ElementType)stream.ReadEnum(typeof(ElementType));
            increasedDmgTo = (ElementType?)stream.ReadDynamicObject();
            decreasedDmgTo = (ElementType?)stream.ReadDynamicObject();
            cp = stream.ReadInt32();
            baseCp = stream.ReadInt32();
            hp = stream.ReadFloat();
            totalHp = stream.ReadFloat();
            attacker = stream.ReadBoolean();
            chargedSkill = stream.ReadUtfString();
            mainSkillDps = stream.ReadFloat();
            mainSkillSpeed = stream.ReadFloat();
            mainSkillAim = stream.ReadBoolean();
            mainSkillQuality = (SkillQuality)stream.ReadEnum(typeof(SkillQuality));
            mainSkillAngle = stream.ReadFloat();
            mainSkillTtl = stream.ReadFloat();
            chargedSkillDps = stream.ReadFloat();
            chargedSkillSpeed = stream.ReadFloat();
            chargedSkillAim = stream.ReadBoolean();
            chargedSkillQuality = (SkillQuality)stream.ReadEnum(typeof(SkillQuality));
            chargedSkillAngle = stream.ReadFloat();
            chargedSkillTtl = stream.ReadFloat();
            holdTimeForChargedSkill = stream.ReadFloat();
            specAttackCoef = stream.ReadFloat();
            dodgeDamageRatio = stream.ReadFloat();
            rightElementAttackCoef = stream.ReadFloat();
            wrongElementAttackCoef = stream.ReadFloat();
            energySegments = stream.ReadInt32();
            incomingEnergyOnAttack = stream.ReadInt32();
            dodgeMoveTime = stream.ReadFloat();
            dodgeAngle = stream.ReadFloat();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(id);
            stream.WriteEnum(name);
            stream.WriteUtfString(alias);
            stream.WriteEnum(type);
            stream.WriteDynamicObject(increasedDmgTo);
            stream.WriteDynamicObject(decreasedDmgTo);
            stream.WriteInt32(cp);
            stream.WriteInt32(baseCp);
            stream.WriteFloat(hp);
            stream.WriteFloat(totalHp);
            stream.WriteBoolean(attacker);
            stream.WriteUtfString(chargedSkill);
            stream.WriteFloat(mainSkillDps);
            stream.WriteFloat(mainSkillSpeed);
            stream.WriteBoolean(mainSkillAim);
            stream.WriteEnum(mainSkillQuality);
            stream.WriteFloat(mainSkillAngle);
            stream.WriteFloat(mainSkillTtl);
            stream.WriteFloat(chargedSkillDps);
            stream.WriteFloat(chargedSkillSpeed);
            stream.WriteBoolean(chargedSkillAim);
            stream.WriteEnum(chargedSkillQuality);
            stream.WriteFloat(chargedSkillAngle);
            stream.WriteFloat(chargedSkillTtl);
            stream.WriteFloat(holdTimeForChargedSkill);
            stream.WriteFloat(specAttackCoef);
            stream.WriteFloat(dodgeDamageRatio);
            stream.WriteFloat(rightElementAttackCoef);
            stream.WriteFloat(wrongElementAttackCoef);
            stream.WriteInt32(energySegments);
            stream.WriteInt32(incomingEnergyOnAttack);
            stream.WriteFloat(dodgeMoveTime);
            stream.WriteFloat(dodgeAngle);
        }
    }
}
