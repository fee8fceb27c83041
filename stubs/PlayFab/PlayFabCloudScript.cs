// Stand-in for the PlayFab game server (the title's nine cloud script functions): not the service itself; only what this project's client calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab.StandIn
{
    public static partial class PlayFabServer
    {
        /// <summary>A script that throws: the call itself succeeds, FunctionResult is null and the logs say why.</summary>
        private class ScriptError : Exception
        {
            public ScriptError(string message) : base(message)
            {
            }
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest request)
        {
            ExecuteCloudScriptResult result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            // GeneratePlayStreamEvent is ignored here, where PlayFab would emit a PlayStream event
            // for the call.
            JsonElement args = request.FunctionParameter == null ? default(JsonElement) : JsonSerializer.SerializeToElement(request.FunctionParameter);
            try
            {
                switch (request.FunctionName)
                {
                    case "giveItem":
                        result.FunctionResult = GiveItems(args, result.Logs);
                        break;
                    case "CheckRewards":
                        result.FunctionResult = CheckRewards();
                        break;
                    case "RequestPlayerReward":
                        result.FunctionResult = RequestPlayerReward(args, result.Logs);
                        break;
                    case "CheckIn":
                        result.FunctionResult = CheckIn();
                        break;
                    case "GrantItems":
                        result.FunctionResult = GrantDailyGift(result.Logs);
                        break;
                    case "CheckInAds":
                        result.FunctionResult = DailyAds(false);
                        break;
                    case "WatchAd":
                        result.FunctionResult = DailyAds(true);
                        break;
                    case "CheckInExploreRewards":
                        result.FunctionResult = CheckInExplore();
                        break;
                    case "RequestExploreRewards":
                        result.FunctionResult = RequestExploreRewards(result.Logs);
                        break;
                    default:
                        throw Fail(PlayFabErrorCode.CloudScriptNotFound, "No function named " + request.FunctionName + " was found");
                }
            }
            catch (ScriptError e)
            {
                // On PlayFab a failing script also fills the result's Error with the error name
                // and message; the result here has no such member, so callers see only the null
                // FunctionResult and this log entry.
                result.FunctionResult = null;
                result.Logs.Add(new LogStatement { Level = "Error", Message = e.Message });
            }
            return result;
        }

        // giveItem {items: [ids]}: grants each catalog item the player does not own yet.
        private static JsonObject GiveItems(JsonElement args, List<LogStatement> logs)
        {
            JsonArray given = new JsonArray();
            JsonElement items;
            if (args.ValueKind != JsonValueKind.Object || !args.TryGetProperty("items", out items) || items.ValueKind != JsonValueKind.Array)
            {
                throw new ScriptError("giveItem needs an items array");
            }
            foreach (JsonElement item in items.EnumerateArray())
            {
                string id = item.ValueKind == JsonValueKind.String ? item.GetString() : null;
                if (id == null || session.HasItem(id))
                {
                    continue;
                }
                if (FindCatalogItem(null, id) == null)
                {
                    logs.Add(new LogStatement { Level = "Info", Message = "Unknown item " + id });
                    continue;
                }
                Grant(session, id);
                given.Add(id);
            }
            return new JsonObject { { "Granted", given } };
        }

        // ---- player rewards (definitions: title data "playerRewards", a JSON array of {ID, Name, Credits, Gems}) ----

        private static List<JsonElement> RewardDefinitions()
        {
            string text;
            if (!titleData.TryGetValue("playerRewards", out text))
            {
                return new List<JsonElement>();
            }
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                return doc.RootElement.EnumerateArray().Select(e => e.Clone()).ToList();
            }
        }

        private static JsonArray CheckRewards()
        {
            JsonArray list = new JsonArray();
            foreach (JsonElement def in RewardDefinitions())
            {
                int id = Int(def, "ID");
                list.Add(new JsonObject
                {
                    { "ID", id },
                    { "Name", Str(def, "Name") },
                    { "Collected", session.CollectedRewards.Contains(id) },
                    { "Credits", Int(def, "Credits") },
                    { "Gems", Int(def, "Gems") }
                });
            }
            return list;
        }

        // RequestPlayerReward {myInt: id}: a reward can be collected once; its credits and gems are added.
        private static JsonObject RequestPlayerReward(JsonElement args, List<LogStatement> logs)
        {
            JsonElement idArg;
            if (args.ValueKind != JsonValueKind.Object || !args.TryGetProperty("myInt", out idArg) || idArg.ValueKind != JsonValueKind.Number)
            {
                throw new ScriptError("RequestPlayerReward needs myInt");
            }
            int id = idArg.GetInt32();
            JsonElement def = RewardDefinitions().FirstOrDefault(d => Int(d, "ID") == id);
            if (def.ValueKind != JsonValueKind.Object)
            {
                throw new ScriptError("No player reward " + id);
            }
            if (session.CollectedRewards.Contains(id))
            {
                throw new ScriptError("Player reward " + id + " was already collected");
            }
            int credits = Int(def, "Credits");
            int gems = Int(def, "Gems");
            session.CollectedRewards.Add(id);
            AddBalance(session, "CR", credits);
            AddBalance(session, "GE", gems);
            logs.Add(new LogStatement { Level = "Info", Message = "Reward " + id + " collected" });
            return new JsonObject { { "ID", id }, { "Credits", credits }, { "Gems", gems } };
        }

        // ---- timed gifts (settings: internal data "DailyGift" / "ExploreGift": IntervalHours, GraceHours, Rewards) ----

        private static JsonElement Setting(string name)
        {
            JsonElement e;
            if (!internalData.TryGetValue(name, out e))
            {
                throw new ScriptError("Title internal data " + name + " is missing");
            }
            return e;
        }

        private static TimeSpan Hours(JsonElement settings, string name)
        {
            JsonElement v;
            return TimeSpan.FromHours(settings.TryGetProperty(name, out v) ? v.GetDouble() : 24);
        }

        /// <summary>Streak as it stands now: a gift not collected within GraceHours after it was due starts the streak again.</summary>
        private static int EffectiveStreak(int streak, DateTime? next, JsonElement settings)
        {
            return next.HasValue && PlayFabServer.Now > next.Value + Hours(settings, "GraceHours") ? 0 : streak;
        }

        private static JsonElement RewardFor(JsonElement settings, int streak, bool cycle)
        {
            JsonElement rewards = settings.GetProperty("Rewards");
            int count = rewards.GetArrayLength();
            int index = cycle ? (streak - 1) % count : Math.Min(streak, count) - 1;
            return rewards[index];
        }

        private static long Millis(TimeSpan span)
        {
            return (long)span.TotalMilliseconds;
        }

        // CheckIn: the daily gift tracker, unchanged.
        private static JsonObject CheckIn()
        {
            JsonElement settings = Setting("DailyGift");
            DateTime now = Now;
            bool collectable = !session.GiftNextGrant.HasValue || now >= session.GiftNextGrant.Value;
            return new JsonObject
            {
                { "LoginStreak", EffectiveStreak(session.GiftStreak, session.GiftNextGrant, settings) },
                { "Collectable", collectable },
                { "TimeRemaining", collectable ? 0L : Millis(session.GiftNextGrant.Value - now) }
            };
        }

        // GrantItems: collects the daily gift of the streak day (rewards cycle), next one IntervalHours later.
        private static JsonObject GrantDailyGift(List<LogStatement> logs)
        {
            JsonElement settings = Setting("DailyGift");
            DateTime now = Now;
            if (session.GiftNextGrant.HasValue && now < session.GiftNextGrant.Value)
            {
                throw new ScriptError("The daily gift is not ready yet");
            }
            int streak = EffectiveStreak(session.GiftStreak, session.GiftNextGrant, settings) + 1;
            JsonElement reward = RewardFor(settings, streak, true);
            AddBalance(session, "CR", Int(reward, "Credits"));
            AddBalance(session, "GE", Int(reward, "Gems"));
            string item = Str(reward, "ItemId");
            if (item != null && !session.HasItem(item))
            {
                Grant(session, item);
            }
            TimeSpan interval = Hours(settings, "IntervalHours");
            session.GiftStreak = streak;
            session.GiftNextGrant = now + interval;
            logs.Add(new LogStatement { Level = "Info", Message = "Daily gift day " + streak });
            return new JsonObject { { "LoginStreak", streak }, { "Collectable", false }, { "TimeRemaining", Millis(interval) } };
        }

        // CheckInAds / WatchAd: PerDay ads a UTC day; WatchAd counts one (the client adds the credits itself).
        private static JsonObject DailyAds(bool watch)
        {
            int perDay = Int(Setting("DailyAds"), "PerDay", 3);
            DateTime today = Now.Date;
            int count = session.AdDay == today ? session.AdCount : 0;
            if (watch && count < perDay)
            {
                count++;
                session.AdDay = today;
                session.AdCount = count;
            }
            return new JsonObject { { "WatchStreak", count }, { "CanWatch", count < perDay } };
        }

        // CheckInExploreRewards: the explore gift tracker, unchanged (TimeRemaining < 0 once the gift is due).
        private static JsonObject CheckInExplore()
        {
            JsonElement settings = Setting("ExploreGift");
            DateTime now = Now;
            DateTime next = session.ExploreNextGrant ?? now;
            return new JsonObject
            {
                { "LoginStreak", EffectiveStreak(session.ExploreStreak, session.ExploreNextGrant, settings) },
                { "NextEligibleGrant", new DateTimeOffset(DateTime.SpecifyKind(next, DateTimeKind.Utc)).ToUnixTimeMilliseconds() },
                { "TimeRemaining", Millis(next - now) }
            };
        }

        // RequestExploreRewards: collects the explore gift of the streak (the last reward repeats), next one IntervalHours later.
        private static JsonObject RequestExploreRewards(List<LogStatement> logs)
        {
            JsonElement settings = Setting("ExploreGift");
            DateTime now = Now;
            if (session.ExploreNextGrant.HasValue && now < session.ExploreNextGrant.Value)
            {
                throw new ScriptError("The explore gift is not ready yet");
            }
            int streak = EffectiveStreak(session.ExploreStreak, session.ExploreNextGrant, settings) + 1;
            JsonElement reward = RewardFor(settings, streak, false);
            int credits = Int(reward, "Credits");
            int gems = Int(reward, "Gems");
            AddBalance(session, "CR", credits);
            AddBalance(session, "GE", gems);
            TimeSpan interval = Hours(settings, "IntervalHours");
            session.ExploreStreak = streak;
            session.ExploreNextGrant = now + interval;
            logs.Add(new LogStatement { Level = "Info", Message = "Explore gift " + streak });
            return new JsonObject
            {
                {
                    "Tracker", new JsonObject
                    {
                        { "LoginStreak", streak },
                        { "NextEligibleGrant", new DateTimeOffset(DateTime.SpecifyKind(now + interval, DateTimeKind.Utc)).ToUnixTimeMilliseconds() },
                        { "TimeRemaining", Millis(interval) }
                    }
                },
                { "Rewards", new JsonObject { { "Credits", credits }, { "Gems", gems } } }
            };
        }
    }
}
