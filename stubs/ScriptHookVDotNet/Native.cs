// Stand-in for the game's native functions (ScriptHookVDotNet), which cannot run here: only the
// hashes that the script calls.
using System;

namespace GTA.Native
{
    public enum Hash
    {
        IS_PLAYER_TARGETTING_ENTITY,
        GET_PED_STEALTH_MOVEMENT,
        DRAW_LINE
    }

    public static class Function
    {
        /// <summary>
        /// DRAW_LINE is the renderer's part, so it draws nothing here.
        /// </summary>
        public static void Call(Hash hash, params object[] arguments)
        {
            Call<object>(hash, arguments);
        }

        public static T Call<T>(Hash hash, params object[] arguments)
        {
            switch (hash)
            {
                case Hash.IS_PLAYER_TARGETTING_ENTITY:
                    return (T)(object)((object)((Player)arguments[0]).Target == arguments[1]);
                case Hash.GET_PED_STEALTH_MOVEMENT:
                    return (T)(object)((Ped)arguments[0]).IsStealthMoving;
                default:
                    return default(T);
            }
        }
    }
}
