/*
 * Checks that values survive a round trip through the portal serializer: an argument array is
 * serialized and read back through SerializerContext.PORTAL, and BuffConfig's externalized bytes
 * are read field by field to pin their order. Each test only compares what comes back with what
 * went in, so a change to a field's order or type tag fails here.
 */
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Serializer;
using Gen;
using Xunit;

namespace ElriVex.Tests
{
	public class SerializerTests
	{
		/// <summary>
		/// Empty on purpose: the round trip must bring back this exact subclass, not the base type,
		/// together with the base type's fields.
		/// </summary>
		private sealed class TestAuthData : AuthDataBase
		{
		}

		[Fact]
		public void AuthDataComesBackWithItsFields()
		{
			// The non-ASCII character checks that string encoding survives, and the null tokenId
			// checks that null comes back as null and not as some other value.
			var auth = new TestAuthData { authType = AuthType.GOOGLE, profileId = "profile-ü", tokenId = null };

			// The arguments travel as one object array, and the deserialized result is cast back
			// to object[] to reach them.
			var args = (object[]) SerializerContext.PORTAL.Deserialize(SerializerContext.PORTAL.Serialize(new object[] { auth }));

			var read = Assert.IsType<TestAuthData>(args[0]);
			Assert.Equal(AuthType.GOOGLE, read.authType);
			Assert.Equal("profile-ü", read.profileId);
			Assert.Null(read.tokenId);
		}

		[Fact]
		public void BuffConfigKeepsItsWireOrder()
		{
			var output = new FOutputStream();
			new BuffConfig { type = BuffType.SUPER_VISION, durationMs = 90000L, valuePercent = 25 }.WriteExternal(output);
			byte[] bytes = output.ToArray();

			var input = new FInputStream(bytes);
			// The raw reads fix the wire order: durationMs as a 64-bit value first, then the enum,
			// then valuePercent. This is not the order the initializer names them in.
			Assert.Equal(90000L, input.ReadInt64());
			Assert.Equal(BuffType.SUPER_VISION, (BuffType) input.ReadEnum(typeof(BuffType)));
			Assert.Equal(25, input.ReadInt32());

			// A fresh stream over the same bytes, because the first stream's position has already
			// moved past all three fields.
			var read = new BuffConfig();
			read.ReadExternal(new FInputStream(bytes));
			Assert.Equal(BuffType.SUPER_VISION, read.type);
			Assert.Equal(90000L, read.durationMs);
			Assert.Equal(25, read.valuePercent);
		}

		[Fact]
		public void ArgumentListComesBackWhole()
		{
			var coords = new GeoCoords { latitude = 55.75, longitude = 37.61 };
			var attack = new FAttackArenaRequest
			{
				buildingRequest = new FBuildingRequest("arena-1", coords, null),
				selectedCreatures = new List<string> { "c1", null, "c3" },
				coords = coords
			};
			var update = new FUpdateRequest
			{
				clientRequest = new FClientRequest
				{
					coordsWithAccuracy = new GeoCoordsWithAccuracy { latitude = 1.5, longitude = -2.25, horizontalAccuracy = 12f },
					time = 1700000000000L
				},
				clientPlatform = ClientPlatform.IOS,
				blackScreen = true,
				tilesCache = new Dictionary<FTile, long> { { new FTile { tile = coords.toTile(), dungeonId = "d1" }, 42L } }
			};
			// One array holds null, an enum, a boxed nullable enum, an int, a long, a float, a
			// string and two nested request objects.
			object[] sent = { null, ItemType.SHOVEL, (AllianceType?) AllianceType.RED, 7, 8L, 0.5f, "text", attack, update };

			var args = (object[]) SerializerContext.PORTAL.Deserialize(SerializerContext.PORTAL.Serialize(sent));

			Assert.Equal(sent.Length, args.Length);
			Assert.Null(args[0]);
			Assert.Equal(ItemType.SHOVEL, args[1]);
			Assert.Equal(AllianceType.RED, (AllianceType?) args[2]);
			// Comparing boxed values also checks their types: a long 8 that came back as an int 8
			// would not be equal.
			Assert.Equal(new object[] { 7, 8L, 0.5f, "text" }, new[] { args[3], args[4], args[5], args[6] });

			var readAttack = Assert.IsType<FAttackArenaRequest>(args[7]);
			Assert.Equal("arena-1", readAttack.buildingRequest.id);
			Assert.Equal(37.61, readAttack.buildingRequest.coords.longitude);
			Assert.Null(readAttack.buildingRequest.dungeonId);
			// The null in the middle of the list must keep its position.
			Assert.Equal(new List<string> { "c1", null, "c3" }, readAttack.selectedCreatures);

			var readUpdate = Assert.IsType<FUpdateRequest>(args[8]);
			Assert.Equal(12f, readUpdate.clientRequest.coordsWithAccuracy.horizontalAccuracy);
			Assert.Equal(1700000000000L, readUpdate.clientRequest.time);
			Assert.Equal(ClientPlatform.IOS, readUpdate.clientPlatform);
			Assert.True(readUpdate.blackScreen);
			// The lookup uses a newly built FTile, so it finds the entry only if the deserialized
			// key equals it by value and has the same hash code.
			Assert.Equal(42L, readUpdate.tilesCache[new FTile { tile = coords.toTile(), dungeonId = "d1" }]);
		}
	}
}
