/*
 * Holds one level's score, star count and normal-attempt count, and turns them into a JSON object
 * and back using the same fixed keys.
 */
using UnityEngine;
using JsonObject;

namespace PlayerData {
    public class Level {

        /// <summary>
        /// Both methods use these keys, so changing one makes data written earlier unreadable under
        /// the new key.
        /// </summary>
        private const string SCORE_KEY         = "score";
        private const string STARS_KEY         = "stars";
        private const string NORMAL_ATTEMPTS_KEY      = "normal_att";

        public int Score;
        public int Stars;
        public int NormalAttempts;
        public Level ()
        {
        }
        public JsonObject.JSON ToJsonObject() {
            JSON jsonObject = new JSON ();
            jsonObject.fields.Add (SCORE_KEY, Score);
            jsonObject.fields.Add (STARS_KEY, Stars);
            jsonObject.fields.Add (NORMAL_ATTEMPTS_KEY, NormalAttempts);
            return jsonObject;
        }

        /// <summary>
        /// Overwrites all three fields from the given object.
        /// </summary>
        public void ReadFromJsonObject(JsonObject.JSON jsonObject) {
            Score    = jsonObject.ToInt (SCORE_KEY);
            Stars    = jsonObject.ToInt (STARS_KEY);
            NormalAttempts = jsonObject.ToInt (NORMAL_ATTEMPTS_KEY);
        }

    }
}
