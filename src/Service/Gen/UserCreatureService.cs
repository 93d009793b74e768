/*
 * Builds Async calls for the player's creatures and eggs. These cover listing creatures, the
 * creadex, hatching in incubators or roosts, potions, alias and group, converting to candies, and
 * enhancing, evolving, re-specializing and remastering. Each call passes its arguments in
 * parameter order to a new Async typed by the expected reply.
 */
using System.Collections.Generic;
using ElriVex.Command;
using Gen;

namespace Service.Gen
{
    public class UserCreatureService
    {
        public Async<FUserCreaturesList> GetUserCreatures() => new Async<FUserCreaturesList>("UserCreatureService", "GetUserCreatures");

        public Async<FCreadex> GetCreadex() => new Async<FCreadex>("UserCreatureService", "GetCreadex");

        /// <summary>
        /// Opening a hatched egg names the incubator only, while StartHatchingEgg sends both the
        /// egg id and the incubator id.
        /// </summary>
        public Async<FUserCreatureUpdate> OpenHatchedEgg(string incubatorId) => new Async<FUserCreatureUpdate>("UserCreatureService", "OpenHatchedEgg", incubatorId);

        public Async<FUserHatchingInfo> GetHatchingInfo() => new Async<FUserHatchingInfo>("UserCreatureService", "GetHatchingInfo");

        public Async<object> StartHatchingEgg(string eggId, string incubatorId) => new Async<object>("UserCreatureService", "StartHatchingEgg", eggId, incubatorId);

        /// <summary>
        /// A roost egg is placed by building request and slot index instead of an incubator id.
        /// </summary>
        public Async<object> StartHatchingEggInRoost(string eggId, FBuildingRequest roost, int slotIndex) => new Async<object>("UserCreatureService", "StartHatchingEggInRoost", eggId, roost, slotIndex);

        /// <summary>
        /// Answers the creature's new hp; zero or less when the potion had no effect.
        /// </summary>
        public Async<float> UsePotion(ItemType potion, string creatureId) => new Async<float>("UserCreatureService", "UsePotion", potion, creatureId);

        public Async<FUserCreature> SetCreatureAlias(string creatureId, string alias) => new Async<FUserCreature>("UserCreatureService", "SetCreatureAlias", creatureId, alias);

        /// <summary>
        /// The group number goes as an int after the creature id; no typed reply is expected.
        /// </summary>
        public Async<object> AddCreatureToGroup(string creatureId, int group) => new Async<object>("UserCreatureService", "AddCreatureToGroup", creatureId, group);

        /// <summary>
        /// The whole id list is sent together with the sendUpdate flag, and the reply is a general
        /// FUpdate.
        /// </summary>
        public Async<FUpdate> ConvertCreaturesToCandies(List<string> creatureIds, bool sendUpdate) => new Async<FUpdate>("UserCreatureService", "ConvertCreaturesToCandies", creatureIds, sendUpdate);

        public Async<FUserCreatureUpdate> EnhanceCreature(string creatureId) => new Async<FUserCreatureUpdate>("UserCreatureService", "EnhanceCreature", creatureId);

        /// <summary>
        /// The target creature type is sent after the creature id.
        /// </summary>
        public Async<FUserCreatureUpdate> EvolveCreature(string creatureId, CreatureType evolution) => new Async<FUserCreatureUpdate>("UserCreatureService", "EvolveCreature", creatureId, evolution);

        public Async<FUserCreature> ChangeCreatureSpecialization(string creatureId) => new Async<FUserCreature>("UserCreatureService", "ChangeCreatureSpecialization", creatureId);

        /// <summary>
        /// A single flag follows the creature id; the reply is the changed FUserCreature.
        /// </summary>
        public Async<FUserCreature> RemasterCreature(string creatureId, bool mainSkill) => new Async<FUserCreature>("UserCreatureService", "RemasterCreature", creatureId, mainSkill);
    }
}
