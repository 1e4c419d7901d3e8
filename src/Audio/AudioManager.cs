/*
 * Runs the game's audio as a service component: LoadContent loads eight songs and a table of sound
 * items, PlaySound plays one randomly chosen clip of an item with a random pitch offset and a
 * chance of being skipped, and Update drives the background music. Music is polled every 3.5
 * seconds of game time. When a poll sees MediaPlayer go from Playing to Stopped, it starts the
 * next enabled song of the current playlist. EnableSongsAndCheckTracks chooses which songs are
 * enabled, and when the game switches into the Final or Finale style it starts a fade that stops
 * the current song so the new playlist takes over sooner. LoadContent must run before any playlist
 * or sound call, because it fills both dictionaries those calls read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using GP.Helpers;

namespace GP.Audio
{
    /// <summary>
    /// Part of the state lives outside this class, in the global MediaPlayer and in
    /// SoundEffect.MasterVolume, so volumes set here apply to all music and every sound effect in
    /// the game.
    /// </summary>
    public class AudioManager : DrawableGameComponent
    {
        /// <summary>
        /// Percentage from 0 to 100 that backs EffectsVolume; in this code it is only written
        /// through the property setter.
        /// </summary>
        int _effectsVolume;

        /// <summary>
        /// Values out of range wrap around instead of being clamped: 101 or more becomes 0 and any
        /// negative value becomes 100, so stepping past either end cycles to the other end. For
        /// example, setting 110 gives 0, not 10.
        /// </summary>
        public int EffectsVolume
        {
            get { return _effectsVolume; }
            set
            {
                _effectsVolume = value;
                if (_effectsVolume > 100)
                {
                    _effectsVolume = 0;
                }
                if (_effectsVolume < 0)
                {
                    _effectsVolume = 100;
                }
                // Converts the percentage to the 0 to 1 scale of SoundEffect.MasterVolume, so 90
                // gives 0.9; this applies to every sound effect played afterwards.
                SoundEffect.MasterVolume = _effectsVolume / 100f;
            }
        }

        /// <summary>
        /// Percentage from 0 to 100 that backs MusicVolume; a fade changes MediaPlayer.Volume
        /// directly and leaves this value as it was.
        /// </summary>
        int _musicVolume;

        /// <summary>
        /// Wraps like EffectsVolume: 101 or more becomes 0 and a negative value becomes 100.
        /// </summary>
        public int MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                _musicVolume = value;
                if (_musicVolume > 100)
                {
                    _musicVolume = 0;
                }
                if (_musicVolume < 0)
                {
                    _musicVolume = 100;
                }
                // MediaPlayer.Volume uses a 0 to 1 scale, so 60 becomes 0.6.
                MediaPlayer.Volume = _musicVolume / 100f;
            }
        }

        /// <summary>
        /// Volume percentage captured by ForceSongCheckAfterFade and written back to
        /// MediaPlayer.Volume once the fade reaches silence.
        /// </summary>
        int   _musicVolumeOriginal = 0;

        /// <summary>
        /// While this is true, each Update lowers MediaPlayer.Volume by 0.01 until it falls below
        /// 0.01.
        /// </summary>
        bool _musicFadeIsActive = false;

        /// <summary>
        /// A separate ContentManager rooted at Content. LoadContent loads through Game.Content
        /// rather than through this manager, and UnloadContent calls Unload on this one.
        /// </summary>
        ContentManager _content;
        
        /// <summary>
        /// Filled once in LoadContent with one SoundItem per ID; PlaySound looks items up by ID
        /// through the indexer.
        /// </summary>
        Dictionary<SoundItemID, SoundItem> _soundItems;

        /// <summary>
        /// The eight songs keyed by ID. Each SongItem carries an Index that orders playback and an
        /// IsEnabled flag that EnableSongs sets.
        /// </summary>
        Dictionary<SongID, SongItem> _songItems;

        /// <summary>
        /// Index of the song last returned by GetNextPlayableSong. It starts at 0, below every song
        /// index, so the first pick is the first enabled song.
        /// </summary>
        int _currentSongIndex;

        /// <summary>
        /// MediaPlayer state recorded at the previous poll. A song is started only when this says
        /// Playing and the current state is Stopped.
        /// </summary>
        MediaState _previousMediaState;

        /// <summary>
        /// Last style passed to EnableSongsAndCheckTracks; that method compares against it to
        /// detect a switch into Final or Finale.
        /// </summary>
        PlaylistStyle _currentPlaylistStyle;

        /// <summary>
        /// Seconds until the next music poll. The first poll comes 3.5 seconds into play, and a
        /// finished fade shortens the wait to 0.7.
        /// </summary>
        float _timerForAudioPolls = 3.5f;

        /// <summary>
        /// Registering under the AudioManager type lets other components fetch this instance from
        /// Game.Services.
        /// </summary>
        public AudioManager(Game game)
            : base(game)
        {
            // Register it as a service.
            game.Services.AddService(typeof(AudioManager), this);

            //Setup the content manager to load content from "Content"
            _content = new ContentManager(game.Services);
            _content.RootDirectory = "Content";
        }

        /// <summary>
        /// Called when our game component is initialized.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Stops whatever MediaPlayer was playing so that polls start from Stopped. Because
            // repeat is off, a song that finishes also ends in Stopped, and that state is the
            // signal to pick the next song.
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = false;
            MediaPlayer.IsShuffled  = false;
            // Setting the values through the properties also pushes them to MediaPlayer.Volume
            // (0.6) and SoundEffect.MasterVolume (0.9).
            MusicVolume = 60;

            // Recording Playing here makes the first poll read a change from Playing to Stopped
            // and start a song straight away.
            _previousMediaState = MediaState.Playing;

            EffectsVolume = 90;
        }

        /// <summary>
        /// Gets the next song in the song collection.
        /// Tries to avoid playing the same song twice in a row.
        /// </summary>
        Song GetNextPlayableSong()
        {
            // Takes the first enabled song, in the dictionary's enumeration order, whose Index is
            // above the last index played. Songs were added in rising index order. For the
            // Lighthearted_01 set (indices 2, 3 and 6), a current index of 3 makes this return the
            // song with index 6.
            foreach (SongItem songItem in _songItems.Values)
            {
                if (songItem.IsEnabled && songItem.Index > _currentSongIndex)
                {
                    _currentSongIndex = songItem.Index;
                    return songItem.Song;
                }
            }

            //no enabled song after the current one, so wrap around to the first enabled song
            foreach (SongItem songItem in _songItems.Values)
            {
                // Wrap-around case: after index 6 in that set no enabled song is higher, so the
                // scan starts over and returns index 2. When only one song is enabled, such as
                // Chase for Final, that same song is returned every time.
                if (songItem.IsEnabled)
                {
                    _currentSongIndex = songItem.Index;
                    return songItem.Song;
                }
            }

            //no enabled songs: fall back to the default song
            SongItem songItemDefault = _songItems[SongID.SchemingWeasel];
            // Reached only when no song is enabled at all; the indexer throws KeyNotFoundException
            // if SchemingWeasel has no entry.
            _currentSongIndex = songItemDefault.Index;
            return songItemDefault.Song;
        }

        /// <summary>
        /// Replaces the enabled set for the given style but leaves the current song playing. The
        /// new set takes effect when the current song ends, except on a switch into Final or
        /// Finale, which fades the current song out.
        /// </summary>
        public void EnableSongsAndCheckTracks(PlaylistStyle newPlaylistStyle)
        {
            switch (newPlaylistStyle)
            {
                case PlaylistStyle.Menus:
                    EnableSongs(SongID.DanseMacabre, SongID.FrostWaltz);
                    break;

                case PlaylistStyle.Intro:
                    EnableSongs(SongID.SchemingWeasel, SongID.ProfessorPlantB, SongID.Machinations);
                    break;

                //Music during regular play, level 1
                case PlaylistStyle.Lighthearted_01:
                    EnableSongs(SongID.SchemingWeasel, SongID.ProfessorPlantA, SongID.FrostWaltz);
                    break;

                //Music during regular play, level 2
                case PlaylistStyle.Lighthearted_02:
                    EnableSongs(SongID.SchemingWeasel, SongID.ProfessorPlantB, SongID.Machinations);
                    break;

                //Dark Music during regular play (level 3)
				case PlaylistStyle.Dark:
                    EnableSongs(SongID.ImpendingBoom, SongID.DanseMacabre, SongID.ProfessorPlantA);
                    break;

				// Tracks used during the final match
				case PlaylistStyle.Final:
                    // The Final style enables a single song, so GetNextPlayableSong returns Chase
                    // every time until the style changes.
                    EnableSongs(SongID.Chase);
                    break;

                //Track used during the final (complete) ending
				case PlaylistStyle.Finale:
                    EnableSongs(SongID.FrostWaltz);
                    break;

                // Any other style leaves the enabled set as it was, but it is still stored as the
                // current style below.
                default:
                    break;
            }

            //when switching into one of the final styles, fade out and stop the
            //current song so that the next poll starts a song from the new playlist.
            if (_currentPlaylistStyle != PlaylistStyle.Final &&
                newPlaylistStyle == PlaylistStyle.Final)
            {
                // Runs only on the switch into Final; calling again with Final while already in
                // Final does not restart the fade.
                ForceSongCheckAfterFade();
            }

            if (_currentPlaylistStyle != PlaylistStyle.Finale &&
                newPlaylistStyle == PlaylistStyle.Finale)
            {
                // Same rule for Finale. A single call can match only one of the two checks, so at
                // most one fade starts per call.
                ForceSongCheckAfterFade();
            }

            // Stored after the two checks, because they compare the new style against the previous
            // one.
            _currentPlaylistStyle = newPlaylistStyle;
        }

        /// <summary>
        /// Function that disables all songs, and then enables the specified songs.
        /// SongID Parameters to be enabled should be entered as function arguments.
        /// </summary>
        void EnableSongs(params SongID[] args)
        {
            // Clearing every flag first makes the arguments the whole enabled set, not an addition
            // to the songs already enabled.
            foreach (SongItem songItem in _songItems.Values)
            {
                songItem.IsEnabled = false;
            }

            // With no arguments, SchemingWeasel is enabled so that at least one song stays
            // playable.
            if (args.Length > 0)
            {
                foreach (SongID arg in args)
                {
                    // Listing the same ID twice only sets the flag twice. An ID with no loaded
                    // song makes the indexer throw KeyNotFoundException.
                    SongItem songItem = _songItems[arg];
                    songItem.IsEnabled = true;
                }
            }
            else
            {
                SongItem songItem = _songItems[SongID.SchemingWeasel];
                songItem.IsEnabled = true;
            }
        }

        /// <summary>
        /// Both dictionaries are built here, so EnableSongs, GetNextPlayableSong and PlaySound
        /// depend on this method having run first.
        /// </summary>
        protected override void LoadContent()
        {
            //Configure sounds
            _songItems = new Dictionary<SongID, SongItem>(8);

            SongItem songItem;

            // The second argument is the song's Index, which sets the order in which
            // GetNextPlayableSong steps through enabled songs. The indices run from 1 to 7 and
            // then 9.
            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Danse Macabre - Violin Hook"), 1);
            _songItems.Add(SongID.DanseMacabre, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\SchemingWeasel"), 2);
            _songItems.Add(SongID.SchemingWeasel, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Frost Waltz"), 3);
            _songItems.Add(SongID.FrostWaltz, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Impending Boom"), 4);
            _songItems.Add(SongID.ImpendingBoom, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Machinations"), 5);
            _songItems.Add(SongID.Machinations, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Professor and the PlantA"), 6);
            _songItems.Add(SongID.ProfessorPlantA, songItem);

            songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Professor and the PlantA"), 7);
            _songItems.Add(SongID.ProfessorPlantB, songItem);

			songItem = new SongItem(Game.Content.Load<Song>(@"Audio\Music\Chase"), 9);
			_songItems.Add(SongID.Chase, songItem);

            // Each SoundItem groups variant clips of one sound. PlaySound picks one clip at
            // random, offsets its pitch by up to PitchVariance either way, and skips the sound
            // when a random draw exceeds ProbabilityOfPlayingAtAll. Dictionary.Add throws
            // ArgumentException if an ID is added twice.
            _soundItems = new Dictionary<SoundItemID, SoundItem>();

            //alarm
            _soundItems.Add(
                SoundItemID.Alarm,
                new SoundItem()
                {
                    PitchVariance = 1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Alarm/alarm_01"),
                        Game.Content.Load<SoundEffect>("Audio/Alarm/alarm_02"),
                    },
                });

            //bomb bounces
            _soundItems.Add(
                SoundItemID.BombRegen,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Bomb/regen_01"),
                    },
                });

            //bomb place
            _soundItems.Add(
                SoundItemID.BombPlace,
                new SoundItem()
                {
                    PitchVariance = 0.15f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Bomb/place_01"),
                    },
                });

            //Block idles
            _soundItems.Add(
                SoundItemID.BlockIdle,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = .9f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_idle_tumtetum_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_idle_tumtetum_02"),
                        },
                });

            //Marker idles
            _soundItems.Add(
                SoundItemID.BlockMarkerPop,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = 1f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_marker_pop_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_marker_pop_02"),
                        },
                });

            //Block Fear
            _soundItems.Add(
                SoundItemID.BlockFear,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = 0.15f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fear_safe_02"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_oh_surprise_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_what_is_that_01")
                        },
                });

            //Block Anticipation
            _soundItems.Add(
                SoundItemID.BlockRope,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = .8f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fear_rope_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_oh_surprise_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_what_is_that_02"),
                        },
                });

            //block leaves play area
            _soundItems.Add(
                SoundItemID.BlockFly,
                new SoundItem()
                {
                    PitchVariance = 0.15f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = 0.35f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fly_oh_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fly_oh_02"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fly_ah_short_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fly_oh_short_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_fly_wee_01"),
                        },
                });
            
            //block match
            _soundItems.Add(
                SoundItemID.BlockScoreEffect,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = .9f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_score_01"),
                        },
                });

            //block match
            _soundItems.Add(
                SoundItemID.BlockScoreHighCombo,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = .4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_score_yeah_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_score_made_it_01")
                        },
                });

            // BlockScoreVoice uses the same two clips as BlockScoreHighCombo, but with a wider
            // pitch spread (0.2 against 0.1) and a higher chance of playing (0.9 against 0.4).
            _soundItems.Add(
                SoundItemID.BlockScoreVoice,
                new SoundItem()
                {
                    PitchVariance = 0.2f,
                    MaxSoundsPerSecond = 4f,
                    ProbabilityOfPlayingAtAll = .9f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_score_yeah_01"),
                        Game.Content.Load<SoundEffect>("Audio/Blocks/block_score_made_it_01"),
                        },
                });         

            //Bash
            _soundItems.Add(
                SoundItemID.CollisionWeak,
                new SoundItem()
                {
                    PitchVariance = 1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Collisions/thump_01"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/thump_02"),
                    },
                });

            // The three collision items, weak, medium and strong, use a PitchVariance of 1, the
            // widest spread in this table, which they share with Alarm and Explosion.
            _soundItems.Add(
                SoundItemID.CollisionMedium,
                new SoundItem()
                {
                    PitchVariance = 1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_05"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_06"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_07"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_08"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_09"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/Body_Hit_10"),
                    },
                });

            _soundItems.Add(
                SoundItemID.CollisionStrong,
                new SoundItem()
                {
                    PitchVariance = 1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Collisions/crash_01"),
                            Game.Content.Load<SoundEffect>("Audio/Collisions/bash_01"),
                    },
                });

            //Diffuse
            _soundItems.Add(
                SoundItemID.Disintegrate,
                new SoundItem()
                {
                    PitchVariance = 0.5f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Disintegrate/magic_01"),
                        },
                });

            //Exploding Ball
            _soundItems.Add(
                SoundItemID.Explosion,
                new SoundItem()
                {
                    PitchVariance = 1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Bomb/explosion_01"),
                        Game.Content.Load<SoundEffect>("Audio/Bomb/explosion_02"),
                        Game.Content.Load<SoundEffect>("Audio/Bomb/explosion_03"),
                        },
                });

            //Hissing bomb
            _soundItems.Add(
                SoundItemID.Hiss,
                new SoundItem()
                {
                    PitchVariance = 0f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Bomb/hiss_01"),
                        Game.Content.Load<SoundEffect>("Audio/Bomb/hiss_02"),
                        },
                });
            
            // Harp's pitch spread is only 0.01, so its four clips play almost at the pitch the
            // caller asks for.
            _soundItems.Add(
                SoundItemID.Harp,
                new SoundItem()
                {
                    PitchVariance = 0.01f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Flora/HarpA"),
                            Game.Content.Load<SoundEffect>("Audio/Flora/HarpB"),
                            Game.Content.Load<SoundEffect>("Audio/Flora/HarpC"),
                            Game.Content.Load<SoundEffect>("Audio/Flora/HarpD"),
                    },
                });

            //Gun
            _soundItems.Add(
                SoundItemID.BulletFire,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Gatling/fire"),
                        },
                });

            
            //Menu Cancel
            AddSoundSimple(SoundItemID.MenuCancel, 
                Game.Content.Load<SoundEffect>("Audio/Menus/menu_cancel_01"), 0f);

            // Every AddSoundSimple call here passes a spread of 0, so these menu sounds play at
            // exactly the pitch the caller passes.
            AddSoundSimple(SoundItemID.MenuError, 
                Game.Content.Load<SoundEffect>("Audio/Menus/menu_error_01"), 0f);

            AddSoundSimple(SoundItemID.MenuMove, 
                Game.Content.Load<SoundEffect>("Audio/Menus/menu_move_01"), 0f);

            AddSoundSimple(SoundItemID.MenuSelect, 
                Game.Content.Load<SoundEffect>("Audio/Menus/menu_select_01"), 0f);

            AddSoundSimple(SoundItemID.MenuLEDTick, 
                Game.Content.Load<SoundEffect>("Audio/Menus/led_tick_01"), 0f);

            // Unlike the menu sounds added just above, this one varies its pitch by up to 0.1.
            _soundItems.Add(
                SoundItemID.MenuMedalAppear,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Menus/medal_appear_01"),
                    },
                });

            //Rope Swings
            _soundItems.Add(
                SoundItemID.RopeAttach,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Rope/rope_thunk_01"),
                        },
                });

            // RopeStretch has no pitch spread, the same as Hiss.
            _soundItems.Add(
                SoundItemID.RopeStretch,
                new SoundItem()
                {
                    PitchVariance = 0f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Rope/rope_stretch_01"),
                        },
                });

            _soundItems.Add(
                SoundItemID.RopeSnap,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Rope/rope_snap_01"),
                        Game.Content.Load<SoundEffect>("Audio/Rope/rope_snap_02"),
                        },
                });

            _soundItems.Add(
                SoundItemID.RopeRelease,
                new SoundItem()
                {
                    PitchVariance = 0.5f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Rope/rope_release_01"),
                        },
                });
                      
            //Wipeout! Excellent! You Rock! Yippee! Wizard!
            _soundItems.Add(
                SoundItemID.Wipeout,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Wipeout/wipeout_01_yippee1"),
                        Game.Content.Load<SoundEffect>("Audio/Wipeout/wipeout_03_tooeasy"),
                        Game.Content.Load<SoundEffect>("Audio/Wipeout/wipeout_04_excellent"),
                        Game.Content.Load<SoundEffect>("Audio/Wipeout/wipeout_05_yourock"),
                        Game.Content.Load<SoundEffect>("Audio/Wipeout/wipeout_06_wizard"),
                    },
                });

            //Total, abject, looser!
            //Looser! Total, abject!
            _soundItems.Add(
                SoundItemID.Failure,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Failure/failure_01_total"),
                            Game.Content.Load<SoundEffect>("Audio/Failure/failure_02_abject"),
                            Game.Content.Load<SoundEffect>("Audio/Failure/failure_03_loser"),
                    },
                });

            // Hurry and HurryMore are separate items, so the caller picks which set of voice lines
            // to play by choosing the ID.
            _soundItems.Add(
                SoundItemID.Hurry,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Hurry/hurry_01_no_rush"),
                            Game.Content.Load<SoundEffect>("Audio/Hurry/hurry_02_hurry_up"),
                            Game.Content.Load<SoundEffect>("Audio/Hurry/hurry_03_press_y"),
                    },
                });

            _soundItems.Add(
                SoundItemID.HurryMore,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Hurry/hurrymore_01_mean_it"),
                        Game.Content.Load<SoundEffect>("Audio/Hurry/hurrymore_02_get_move_on"),
                    },
                });

            _soundItems.Add(
                SoundItemID.Splash,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        Game.Content.Load<SoundEffect>("Audio/Water/splash_01"),
                        Game.Content.Load<SoundEffect>("Audio/Water/splash_02"),
                    },
                });

            //Flippers
            AddSoundSimple(SoundItemID.FlipperDefault, 
                Game.Content.Load<SoundEffect>("Audio/Flippers/BumperAll01"), 0f);

            // Flipper sounds are split by side, L and R, and by flipper style; each maps to one
            // clip with no pitch spread.
            AddSoundSimple(SoundItemID.FlipperFrogL, 
                Game.Content.Load<SoundEffect>("Audio/Flippers/BumperL01"), 0f);

            AddSoundSimple(SoundItemID.FlipperFrogR, 
                Game.Content.Load<SoundEffect>("Audio/Flippers/BumperR01"), 0f);

            AddSoundSimple(SoundItemID.FlipperMechL, 
                Game.Content.Load<SoundEffect>("Audio/Flippers/BumperL02"), 0f);

            AddSoundSimple(SoundItemID.FlipperMechR, 
                Game.Content.Load<SoundEffect>("Audio/Flippers/BumperR02"), 0f);

            //Crank Sound
            _soundItems.Add(
                SoundItemID.FlipperCrank,
                new SoundItem()
                {
                    PitchVariance = 0.1f,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                            Game.Content.Load<SoundEffect>("Audio/Flippers/Crank01"),
                            Game.Content.Load<SoundEffect>("Audio/Flippers/Crank02"),
                            Game.Content.Load<SoundEffect>("Audio/Flippers/Crank03"),
                            Game.Content.Load<SoundEffect>("Audio/Flippers/Crank04"),
                    },
                });

            base.LoadContent();
        }

        /// <summary>
        /// Shorthand for a one-clip SoundItem with the shared limit of 4 per second.
        /// ProbabilityOfPlayingAtAll is not set, so it keeps SoundItem's default. Like the direct
        /// Add calls, this throws ArgumentException if the ID was already added.
        /// </summary>
        private void AddSoundSimple(SoundItemID soundItemID, SoundEffect soundEffect, float pitchVariance)
        {
            _soundItems.Add(
                soundItemID,
                new SoundItem()
                {
                    PitchVariance = pitchVariance,
                    MaxSoundsPerSecond = 4f,
                    SoundEffects = new List<SoundEffect>()
                    {
                        soundEffect,
                    },
                });
        }
        
        

        /// <summary>
        /// Called when the game component needs to unload its resources.
        /// </summary>
        protected override  void UnloadContent()
        {
            // Releases whatever this component's own ContentManager holds before the base class
            // unloads.
            _content.Unload();
            base.UnloadContent();
        }

        /// <summary>
        /// Does two jobs each frame: counts down to the next music poll, and steps an active fade
        /// one notch.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Elapsed game time in seconds, so the poll interval follows game time rather than the
            // number of frames.
            float deltaT = (float)gameTime.ElapsedGameTime.TotalSeconds;

            base.Update(gameTime);

            _timerForAudioPolls -= deltaT;
            if (_timerForAudioPolls < 0)
            {
                // Resetting to a fixed 3.5 discards any overshoot, so each poll lands slightly
                // more than 3.5 seconds after the one before.
                _timerForAudioPolls = 3.5f;
                PlayNextSongIfNothingPlaying();
            }

            if (_musicFadeIsActive)
            {
                // The fade step is per Update call, not per second. Starting from 0.6, it takes
                // about 60 calls to reach silence, which is roughly one second at 60 updates per
                // second.
                MediaPlayer.Volume -= .01f;
                if (MediaPlayer.Volume < .01f)
                {
                    // The song is stopped before the volume is restored, so it ends silently and
                    // the restored level applies to the next song.
                    MediaPlayer.Stop();
                    MediaPlayer.Volume = _musicVolumeOriginal / 100f;
                    _musicFadeIsActive = false;
                    // The song was playing at the last poll, so a poll 0.7 seconds later sees
                    // Playing change to Stopped and starts a song from the new enabled set.
                    _timerForAudioPolls = .7f;
                }
            }
        }

        /// <summary>
        /// Plays a SoundEffect at full volume, unchanged pitch, centred.
        /// </summary>
        public void PlaySound(SoundItemID soundID)
        {
            PlaySound(soundID, 1f, 0f, 0f);
        }

        /// <summary>
        /// Changes only the volume; any pitch offset comes from the item's PitchVariance.
        /// </summary>
        public void PlaySound(SoundItemID soundID, float volume)
        {
            PlaySound(soundID, volume, 0f, 0f);
        }

        /// <summary>
        /// Plays a SoundEffect with the specified options
        /// </summary>
        public void PlaySound(SoundItemID soundID, float volume, float pitch, float pan)
        {
            // Throws KeyNotFoundException for an ID that LoadContent did not add.
            SoundItem soundItem = _soundItems[soundID];
            
            //obey restrictions based on the probabilities given in the Sound Item
            if (RandomHelper.NextFloat() > soundItem.ProbabilityOfPlayingAtAll)
            {
                // Example: BlockFear has 0.15, so a draw of 0.2 exceeds it and the sound is
                // skipped, while a draw of 0.1 lets it play.
                return;
            }

            // The caller's pitch gets a random offset bounded by the item's PitchVariance. For
            // example, a requested pitch of 0 with BombRegen's spread of 0.1 ends up between -0.1
            // and 0.1.
            pitch += RandomHelper.NextFloat(-soundItem.PitchVariance, soundItem.PitchVariance);

            //choose a random sound from the collection of SoundEffects in the SoundItem
            SoundEffect soundEffect = soundItem.SoundEffects.GetRandomEntry();

            // The volume passed here is further scaled by SoundEffect.MasterVolume, which
            // EffectsVolume sets.
            soundEffect.Play(volume, pitch, pan);
        }

        public void PauseMusic()
        {
            // While music is paused, MediaPlayer reports Paused, so polls record Paused and start
            // no new song.
            MediaPlayer.Pause();
        }
        
        public void ResumeMusic()
        {
            // Continues the same song; the next poll then records Playing again.
            MediaPlayer.Resume();
        }

        /// <summary>
        /// Runs a poll immediately without resetting the poll timer, so the regular polls continue
        /// on their own schedule.
        /// </summary>
        public void ForceSongCheck()
        {
            PlayNextSongIfNothingPlaying();
        }

        //this function starts fading the music out. once it is silent, the song is stopped,
        //the original volume is restored and the next poll starts a new song.
        public void ForceSongCheckAfterFade()
        {
            // Captures the current volume as a percentage, so 0.6 becomes 60. If a fade is already
            // running, the partly lowered volume is what gets captured and later restored.
            _musicVolumeOriginal = (int)(MediaPlayer.Volume * 100f);
            _musicFadeIsActive = true;
        }

        private void PlayNextSongIfNothingPlaying()
        {
            // When GameHasControl is false, for example while the user is playing their own music,
            // the poll returns without changing the recorded state.
            if (!MediaPlayer.GameHasControl)
            {
                return;
            }

            // Read once so that both checks below use the state from before Play is called.
            MediaState state = MediaPlayer.State;

            //Play the song only if nothing was playing.
            if (state == MediaState.Stopped && _previousMediaState == MediaState.Playing)
            {
                //if the game hasn't played the next song yet
                Song song = GetNextPlayableSong();

                // The local state still holds Stopped, so the else branch below records Stopped.
                // Once the song is running, the next poll records Playing.
                MediaPlayer.Play(song);
            }

            //if the state is still full on Stopped then the MediaState will probably stay on Stopped forever because
            //everything's pretty asynchronus maybe, so hack it so that we say its playing instead of stopped if we want to
            //avoid playing the next song. (quickly stops songs)
            if (state == MediaState.Stopped && _previousMediaState == MediaState.Stopped)
            {
                // Two Stopped readings in a row reset the record to Playing, so a third poll that
                // still sees Stopped starts a song. A song that fails to start is therefore
                // retried two polls later.
                _previousMediaState = MediaState.Playing;
            }
            //but otherwise, don't say its playing if the game is quickly transitioning to the next song.
            else
            {            
                // Paused is recorded as it is. A song stopped while paused therefore starts only
                // through the two-poll path above.
                _previousMediaState = state;
            }
        }
    }
}
