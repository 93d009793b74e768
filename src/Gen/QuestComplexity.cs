/*
 * Quest difficulty tiers by declaration order: EASY 0, MIDDLE 1 and HARD 2.
 */
namespace Gen {
    public enum QuestComplexity {
        EASY,
        MIDDLE,
        HARD
    }
}
