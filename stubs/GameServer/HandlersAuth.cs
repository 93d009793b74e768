// Stand-in for the game's server: sign-in, accounts, news, and the client's event log.
using System;
using System.Collections.Generic;
using System.Linq;
using ElriVex.Command;
using Gen;

namespace GameServer
{
	/// <summary>
	/// FindAccount binds the session to an identity, SignUp registers that identity with a new
	/// account, DevSignIn binds (and makes) a DEV one; EnterGame enters the identity's account.
	/// </summary>
	internal class AuthService : Handlers
	{
		public FAuthData FindAccount(AuthData authData)
		{
			session.identity = authData;
			var account = game.Find(authData);
			return account == null ? null : new FAuthData { info = Rules.UserInfo(game, account) };
		}

		/// <summary>Signing up accepts the current licence (the login screen asks first).</summary>
		public FAuthData SignUp(FRegistrationInfo info, string nickname)
		{
			if (session.identity == null || session.identity.profileId == null)
			{
				throw new ServiceError("USER_NOT_FOUND");
			}
			if (game.Find(session.identity) != null)
			{
				throw new ServiceError("ACCOUNT_EXISTS");
			}
			var validation = Validate(game, nickname, null);
			if (validation != null)
			{
				throw new ServiceError("NICKNAME_" + validation.error, validation.suggestedNickname);
			}
			var account = Create(nickname, session.identity);
			account.licence = game.licence;
			return new FAuthData { info = Rules.UserInfo(game, account) };
		}

		/// <summary>A DEV account is named after its login; it starts with the licence still to accept.</summary>
		public FAuthData DevSignIn(string login, bool create)
		{
			if (string.IsNullOrEmpty(login))
			{
				throw new ServiceError("USER_NOT_FOUND");
			}
			session.identity = new AuthData { authType = AuthType.DEV, profileId = login };
			var account = game.Find(session.identity);
			if (account == null)
			{
				if (!create)
				{
					throw new ServiceError("USER_NOT_FOUND");
				}
				string nickname = new string(login.Where(char.IsAsciiLetterOrDigit).Take(12).ToArray());
				account = Create(Validate(game, nickname, null) == null ? nickname : Proposal(game, nickname.Length < 3 ? "Dev" : nickname), session.identity);
			}
			return new FAuthData { info = Rules.UserInfo(game, account) };
		}

		/// <summary>Adds the identity to the account in play; one held by another account is refused.</summary>
		public object Link(AuthData authData)
		{
			if (session.account == null || authData == null || authData.profileId == null)
			{
				throw new ServiceError("USER_NOT_FOUND");
			}
			var holder = game.Find(authData);
			if (holder != null && holder != session.account)
			{
				throw new ServiceError("ALREADY_LINKED");
			}
			game.identities[Game.Key(authData)] = session.account;
			session.identity = authData;
			return null;
		}

		/// <summary>Entering from a new session leaves the account's old session gone.</summary>
		public FUpdate EnterGame(string userId)
		{
			Account account;
			if (userId == null || !game.accounts.TryGetValue(userId, out account) || game.Find(session.identity) != account)
			{
				throw new ServiceError("USER_NOT_FOUND");
			}
			if (account.banned)
			{
				throw new ServiceError("USER_BANNED", "CHEATING");
			}
			session.account = account;
			account.session = session;
			return Update(Rules.UserInfo(game, account), Rules.Config(game));
		}

		public FNicknameValidationResult ValidateNickname(string nickname)
		{
			return Validate(game, nickname, null);
		}

		public object AcceptLicence(int licence)
		{
			if (session.account != null)
			{
				session.account.licence = Math.Max(session.account.licence, licence);
			}
			return null;
		}

		/// <summary>The first article the client has not seen, or one without id when none is left.</summary>
		public FNewsArticle GetNews(string language, string seenNewsIds)
		{
			var seen = (seenNewsIds ?? "").Split(',');
			var active = game.news.Select(n => n.id).ToList();
			var article = game.news.Find(n => !seen.Contains(n.id));
			return article == null
				? new FNewsArticle { activeNewsIds = active }
				: new FNewsArticle { id = article.id, title = article.title, body = article.body, activeNewsIds = active };
		}

		/// <summary>3 to 12 of a-z, A-Z, 0-9, _ and - (as the client checks), not taken by another account (a free variant is proposed).</summary>
		internal static FNicknameValidationResult Validate(Game game, string nickname, Account self)
		{
			FNicknameValidationError? error = null;
			if (string.IsNullOrEmpty(nickname))
			{
				error = FNicknameValidationError.IS_EMPTY;
			}
			else if (nickname.Length < 3)
			{
				error = FNicknameValidationError.TOO_SHORT;
			}
			else if (nickname.Length > 12)
			{
				error = FNicknameValidationError.TOO_LONG;
			}
			else if (!nickname.All(c => char.IsAsciiLetterOrDigit(c) || c == '_' || c == '-'))
			{
				error = FNicknameValidationError.INVALID_CHAR;
			}
			else if (game.NicknameTaken(nickname) && (self == null || !string.Equals(self.nickname, nickname, StringComparison.OrdinalIgnoreCase)))
			{
				return new FNicknameValidationResult { error = FNicknameValidationError.DUPLICATE, suggestedNickname = Proposal(game, nickname) };
			}
			return error == null ? null : new FNicknameValidationResult { error = error };
		}

		private static string Proposal(Game game, string nickname)
		{
			for (int n = 1; ; n++)
			{
				string proposal = nickname.Substring(0, Math.Min(nickname.Length, 12 - n.ToString().Length)) + n;
				if (!game.NicknameTaken(proposal))
				{
					return proposal;
				}
			}
		}

		/// <summary>A new account starts with balls, potions, an incubator, eggs and one creature.</summary>
		private Account Create(string nickname, AuthData identity)
		{
			var account = new Account { userId = "u" + (game.accounts.Count + 1), nickname = nickname, registerDate = Now };
			game.accounts[account.userId] = account;
			game.identities[Game.Key(identity)] = account;
			var loot = Rules.Loot();
			Rules.Give(account, ItemType.MAGIC_BALL_SIMPLE, 30, loot);
			Rules.Give(account, ItemType.POTION_HEAL_1, 5, loot);
			Rules.Give(account, ItemType.INCUBATOR_PERPETUAL, 1, loot);
			Rules.Give(account, ItemType.EGG_KM_2, 1, loot);
			Rules.Give(account, ItemType.EGG_KM_0, 1, loot);
			account.eggs.Add(Rules.NewEgg(account, ItemType.EGG_KM_5, true));
			var first = Rules.NewCreature(account, Rules.Spawn(new Random(Map.Hash(game.accounts.Count)), false), 5);
			Rules.Register(account, first);
			Rules.Candy(account, first.candyType, 10, false, loot);
			return account;
		}
	}

	internal class ClientEventService : Handlers
	{
		public object ClientLogRecords(List<FClientLogRecord> records)
		{
			Console.Error.WriteLine(Me.nickname + ": " + records.Count + " client log records");
			Me.logRecords += records.Count;
			return null;
		}

		public object OptionChanged(string option, string value, string defaultValue)
		{
			Me.options[option] = value;
			return null;
		}
	}
}
