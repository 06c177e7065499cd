/*
 * Keeps named sound effects and songs in two static dictionaries and plays them by name, scaled by
 * the stored volume levels. init1 loads every clip: plain effects get one reusable
 * SoundEffectInstance each, and the one music file goes through MediaPlayer as a Song. set_volume
 * turns the 0–10 settings levels into fractions that play and play_song read. release disposes
 * what was loaded.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using welleren.troll;

namespace welleren.soulsrescue {
class SoundLibrary {
    /// <summary>
    /// One instance per name, so a sound can't overlap itself: a second play of the same name while
    /// it is still sounding is not restarted.
    /// </summary>
    private static Dictionary<string, SoundEffectInstance> sounds = new Dictionary<string, SoundEffectInstance>();
    private static Dictionary<string, Song> songs = new Dictionary<string, Song>();
    public static float general_sound_volume = 1f;
    public static float sound_volume = 1f;
    public static float music_volume = 1f;

    public static void init1() {
        load_sound("step"          , Troll.path_res + "sound/step00.wav", false);
        load_sound("dooropen"      , Troll.path_res + "sound/dooropen00.wav", false);
        load_sound("doorclose"     , Troll.path_res + "sound/doorclose00.wav", false);
        load_sound("attack"        , Troll.path_res + "sound/attack00.wav", false);
        load_sound("drink"         , Troll.path_res + "sound/drink00.wav", false);
        load_sound("attack_npc"    , Troll.path_res + "sound/attack00.wav", false);
        load_sound("destroy_wood1" , Troll.path_res + "sound/destroy00.wav", false);
        load_sound("ignition"      , Troll.path_res + "sound/ignition00.wav", false);
        load_sound("loot"          , Troll.path_res + "sound/pickup00.wav", false);
        load_sound("error"         , Troll.path_res + "sound/error00.wav", false);
        load_sound("tp1"           , Troll.path_res + "sound/tp_end00.wav", false);
        load_sound("tp2"           , Troll.path_res + "sound/tp00.wav", false);
        load_sound("fireball"      , Troll.path_res + "sound/fireball00.wav", false);
        load_sound("levelup"       , Troll.path_res + "sound/levelup00.wav", false);
        load_sound("freeze"        , Troll.path_res + "sound/freeze00.wav", false);
        load_sound("stairs"        , Troll.path_res + "sound/stairs00.wav", false);
        load_sound("trapsfloor"    , Troll.path_res + "sound/trapsfloor00.wav", false);
        load_sound("write"         , Troll.path_res + "sound/write00.wav", false);
        load_sound("blind"         , Troll.path_res + "sound/blind00.wav", false);
        load_sound("heartbeat"     , Troll.path_res + "sound/heartbeat00.wav", false);
        load_sound("platedown"     , Troll.path_res + "sound/platedown00.wav", false);
        load_sound("plateup"       , Troll.path_res + "sound/plateup00.wav", false);
        load_sound("arrow"         , Troll.path_res + "sound/arrow01.wav", false);
        load_sound("arrow_touch"   , Troll.path_res + "sound/arrow_touch00.wav", false);
        load_sound("chest"         , Troll.path_res + "sound/chest00.wav", false);
        load_sound("hit1"          , Troll.path_res + "sound/hit01.wav", false);
        load_sound("hit2"          , Troll.path_res + "sound/hit02.wav", false);
        load_sound("hit3"          , Troll.path_res + "sound/hit03.wav", false);
        load_sound("hit4"          , Troll.path_res + "sound/hit04.wav", false);
        load_sound("magic00"       , Troll.path_res + "sound/magic00.wav", false);
        load_sound("magic01"       , Troll.path_res + "sound/magic01.wav", false);
        load_sound("magic02"       , Troll.path_res + "sound/magic02.wav", false);
        load_sound("magic03"       , Troll.path_res + "sound/magic03.wav", false);
        load_sound("magic04"       , Troll.path_res + "sound/magic04.wav", false);
        load_sound("magic05"       , Troll.path_res + "sound/magic05.wav", false);
        load_sound("magic06"       , Troll.path_res + "sound/magic06.wav", false);
        load_sound("magic07"       , Troll.path_res + "sound/magic07.wav", false);
        load_sound("magic08"       , Troll.path_res + "sound/magic08.wav", false);
        load_sound("explorecave"   , Troll.path_res + "sound/exploringacave.ogg", true);
    }

    /// <summary>
    /// Level 10 gives 1.0 and level 7 gives 0.7; zero or a negative level gives silence. Music
    /// volume reaches MediaPlayer right away, while effect volume only reaches an instance on its
    /// next play call.
    /// </summary>
    public static void set_volume(int sound_level, int music_level) {
        if (sound_level > 0) sound_volume = sound_level / 10f;
        else sound_volume = 0f;
        if (music_level > 0) music_volume = music_level / 10f;
        else music_volume = 0f;
        MediaPlayer.Volume = music_volume;
    }

    /// <summary>
    /// A duplicate name makes Dictionary.Add throw. The effect path has no catch, so an unreadable
    /// file fails out of init1. For a song the method returns null.
    /// </summary>
    private static SoundEffect load_sound(string name, string full_filename, bool force_music = false) {
        SoundEffect se = null;
        if (!force_music) {
            // The whole clip is read into the SoundEffect here, so the stream can be closed before
            // the instance is made.
            FileStream fs = new FileStream(full_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            se = SoundEffect.FromStream(fs);
            fs.Close();
            sounds.Add(name, se.CreateInstance());
        } else {
            try {
                string filename2 = Path.GetFileName(full_filename);
                string path      = Path.GetFullPath(full_filename);
                // Song.FromUri is given the absolute path built from the resource path.
                Song song0 = Song.FromUri(filename2, new Uri(path));
                songs.Add(name, song0);
            } catch (Exception ex) {
                // A song that fails to load is still stored under its name as null, so play_song
                // finds the key and returns without playing.
                songs.Add(name, null);
                Console.WriteLine(ex.ToString());
            }
        }
        return se;
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException. Volume, pan and pitch are set even when the
    /// instance is already playing, so they change the sound that is running.
    /// </summary>
    public static void play(string name, float volume = 1f, float pan = 0f, float pitch = 0f) {
        SoundEffectInstance sound = sounds[name];
        sound.Volume = sound_volume * volume;
        sound.Pan = pan;
        sound.Pitch = pitch;
        if (sound.State != SoundState.Playing) sound.Play();
    }

    public static void play_song(string name, float volume = 1f, float pan = 0f, float pitch = 0f) {
        MediaPlayer.Volume = music_volume;
        Song song = songs[name];
        if (song == null) return;
        MediaPlayer.Play(song);
    }

    /// <summary>
    /// Effect instances and loaded songs are disposed; sounds is set to null, so play and init1
    /// can't be used afterwards.
    /// </summary>
    public static void release() {
        foreach (SoundEffectInstance sei in sounds.Values) sei.Dispose();
        foreach (Song s in songs.Values) if (s != null) s.Dispose();
        sounds = null;
    }
} }
