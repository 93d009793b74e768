/*
 * Recipe identifiers, passed when placing an altar or changing its spell.
 */
namespace Gen {
    public enum RecipeType {
        RECIPE_DOUBLE_DROP_FROM_STOPS_1,
        RECIPE_PERSONAL_STOP_FIELD_1,
        RECIPE_ACTIVATION_RADIUS_IMPROVE_1,
    }
}
