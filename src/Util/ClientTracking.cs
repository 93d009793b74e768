/*
 * Defines analytics events as small classes whose constructor arguments become the event's
 * details. Firing an event passes its runtime class name and those details to Track. Track joins
 * the details into a single debug log line. For example, new LoadingScreenPercent(50).Fire() logs
 * the name LoadingScreenPercent with the detail 50.
 */
using ElriVex.Command;
using ElriVex.Controller.Avatar;
using Gen;
using GoShared;

namespace Util
{
    /// <summary>
    /// Analytics events: each is built with its details and sent with Fire(). The code names no
    /// analytics receiver, so Track writes every event to the log.
    /// </summary>
    public static class ClientTracking
    {
        public abstract class TrackingEvent
        {
            private readonly object[] _details;

            /// <summary>
            /// Because of params, events with no constructor of their own call this with no
            /// arguments. They get an empty array and log an empty details string.
            /// </summary>
            protected TrackingEvent(params object[] details)
            {
                _details = details;
            }

            public void Fire()
            {
                // GetType() gives the concrete subclass, so the class name itself is the event
                // name, and renaming a class changes what is logged.
                Track(GetType().Name, _details);
            }
        }

        private static void Track(string name, object[] details)
        {
            // The details are joined with a comma and a space into the second placeholder, each
            // formatted by its own ToString.
            Log.DebugMobile("Tracking: {0}({1})", name, string.Join(", ", details));
        }

        public class Initialized : TrackingEvent
        {
        }

        public class DestroyLoadingScreen : TrackingEvent
        {
        }

        public class LoadingScreenPercent : TrackingEvent
        {
            public LoadingScreenPercent(float percent) : base(percent) { }
        }

        public class GpsStateChange : TrackingEvent
        {
            /// <summary>
            /// The new state is logged before the old one.
            /// </summary>
            public GpsStateChange(LocationManager.GpsState newState, LocationManager.GpsState oldState) : base(newState, oldState) { }
        }

        public class InitPushNotifications : TrackingEvent
        {
            public InitPushNotifications(bool allowed) : base(allowed) { }
        }

        public class ValidateNickname : TrackingEvent
        {
            public ValidateNickname(string nickname) : base(nickname) { }
        }

        public class ValidateNicknameError : TrackingEvent
        {
            public ValidateNicknameError(FNicknameValidationError error) : base(error) { }
        }

        public class ValidateNicknameFail : TrackingEvent
        {
            /// <summary>
            /// Only the error's cause is kept as a detail. Passing a null error throws a
            /// NullReferenceException before the event exists.
            /// </summary>
            public ValidateNicknameFail(FServiceError error) : base(error.cause) { }
        }

        public class StartFacebookSignIn : TrackingEvent
        {
        }

        public class StartGoogleSignIn : TrackingEvent
        {
        }

        public class CreateAvatarByType : TrackingEvent
        {
            public CreateAvatarByType(AvatarAppearType type) : base(type) { }
        }

        public class AvatarPlayerGenderRace : TrackingEvent
        {
            /// <summary>
            /// Gender and race are logged as raw ints, in that order.
            /// </summary>
            public AvatarPlayerGenderRace(int gender, int race) : base(gender, race) { }
        }

        public class AvatarPlayerRoll : TrackingEvent
        {
            /// <summary>
            /// The type index is logged first, then the direction flag.
            /// </summary>
            public AvatarPlayerRoll(int typeIndex, bool right) : base(typeIndex, right) { }
        }

        public class AvatarPlayerSubmit : TrackingEvent
        {
            public AvatarPlayerSubmit(int avatarAppearanceDetails) : base(avatarAppearanceDetails) { }
        }

        public class IsArAvailable : TrackingEvent
        {
            public IsArAvailable(bool available) : base(available) { }
        }
    }
}
