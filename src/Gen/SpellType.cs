/*
 * Spell kinds; the dev-mode CastSpell call takes one directly.
 */
namespace Gen {
    public enum SpellType {
        ACTIVATION_RADIUS,
        STOP_FIELD,
        SCOUT,
        PROTECT_ARENA,
        CREATE_PORTAL,
        ARMAGEDDON,
        DOUBLE_DROP,
        SLUG_PLAYERS,
    }
}
