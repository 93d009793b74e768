namespace Gen {
    /// <summary>
    /// Picks the attack effect; the lower-case name is part of the effect's resource path.
    /// </summary>
    public enum SkillQuality {
        LOW,
        MEDIUM,
        HIGH,
    }
}
