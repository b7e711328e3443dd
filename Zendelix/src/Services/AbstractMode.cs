/*
 * Describes seven chords per mode, each a chord quality from ChordService plus a root Semitone,
 * and formats them as Roman numerals. Each subclass fills the seven-slot table in its constructor
 * through Major, Minor and Diminished. This works because the base constructor has already stored
 * _chordService. GetModeByType builds one instance per ModeType through CreateModeByType and
 * caches it in a static dictionary. RomainChordDescriptor reads a slot by 1-based number.
 * RomainChordDescriptorText renders that slot's quality as an upper-case numeral, a lower-case
 * one, or a lower-case one with a degree sign.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Services
{

    public abstract class AbstractMode
    {
        /// <summary>
        /// Pairs a chord quality with the note it is built on; the mode tables place these at
        /// positions 1 to 7.
        /// </summary>
        public struct ChordDescriptorOffset
        {
            public ChordDescriptor Chord;
            public Semitone Semitone;
        }
        /// <summary>
        /// Process-wide cache shared by every caller of GetModeByType, keyed by ModeType; each
        /// entry keeps the ChordService it was first built with.
        /// </summary>
        private static readonly Dictionary<ModeType, AbstractMode> _modes = new Dictionary<ModeType, AbstractMode>();
        private readonly ChordService _chordService;
        /// <summary>
        /// One slot per position, indexed by position minus one; the field initializer runs before
        /// any constructor body, so subclass constructors can fill it at once.
        /// </summary>
        private readonly ChordDescriptorOffset[] _chords = new ChordDescriptorOffset[7];
        
        public AbstractMode(ChordService chordService)
        {
            _chordService = chordService;
        }

        /// <summary>
        /// Position is 1-based: pos 1 writes slot 0 and pos 7 writes slot 6, while anything outside
        /// 1 to 7 throws IndexOutOfRangeException. A second call for the same pos overwrites the
        /// first, and Minor and Diminished follow the same rule.
        /// </summary>
        protected void Major(int pos, Semitone offsetNote)
        {
            _chords[pos-1] = new ChordDescriptorOffset {Chord=_chordService.Major, Semitone = offsetNote};    
        }
        
        protected void Minor(int pos, Semitone offsetNote)
        {
            _chords[pos-1] = new ChordDescriptorOffset {Chord=_chordService.Minor, Semitone = offsetNote};
        }
        
        protected void Diminished(int pos, Semitone offsetNote)
        {
            _chords[pos-1] = new ChordDescriptorOffset {Chord=_chordService.Diminished, Semitone = offsetNote};
        }
        
        /// <summary>
        /// Accepts 1 to 7 and throws ArgumentException otherwise: 0 fails the lower check, and 8
        /// fails because slot 7 is past the end of the seven-element table.
        /// </summary>
        public ChordDescriptorOffset RomainChordDescriptor(int romainChordNumber)
        {
            if (_chords.Length <= romainChordNumber-1 || romainChordNumber < 1)
            {
                throw new ArgumentException("Invalid chord number: " + romainChordNumber);
            }
            return _chords[romainChordNumber-1];
        }

        /// <summary>
        /// Returns the cached instance when one exists, so the chordService argument only matters
        /// on the first request for a type; otherwise it builds the mode, stores it and returns it.
        /// </summary>
        public static AbstractMode GetModeByType(ModeType type, ChordService chordService)
        {
            if (_modes.ContainsKey(type))
            {
                return _modes[type];
            }
            
            var mode = CreateModeByType(type, chordService);
            _modes[type] = mode;
            return mode;
        }

        /// <summary>
        /// Chooses the case by comparing chord Ids with the service's Minor and Diminished
        /// descriptors; any other quality keeps the upper-case Unicode numeral. For IonianMode, 5
        /// is Major and yields Ⅴ, 2 is Minor and yields the lowercased Ⅱ, and 7 is Diminished and
        /// yields the lowercased Ⅶ followed by a degree sign.
        /// </summary>
        public string RomainChordDescriptorText(int romainNumber)
        {
            var desc = RomainChordDescriptor(romainNumber);
            var numberText = "";
            if (desc.Chord.Id == _chordService.Minor.Id)
            {
                numberText = RomeNumbers.ToRomeNumberUnicode(romainNumber).ToLower();   
            }
            else if (desc.Chord.Id == _chordService.Diminished.Id)
            {
                numberText = RomeNumbers.ToRomeNumberUnicode(romainNumber).ToLower() + "°";
            }
            else
            {
                numberText = RomeNumbers.ToRomeNumberUnicode(romainNumber);
            }
            return numberText;
        }

        /// <summary>
        /// ModeType.Major maps to IonianMode and ModeType.Minor to AeolianMode; any other value
        /// throws ArgumentException, which GetModeByType passes on without caching anything.
        /// </summary>
        private static AbstractMode CreateModeByType(ModeType type, ChordService chordService)
        {
            switch (type)
            {
                case ModeType.Lydian:
                    return new LydianMode(chordService);
                case ModeType.Major:
                    return new IonianMode(chordService);     
                case ModeType.Mixolydian:
                    return new MixolydianMode(chordService);
                case ModeType.Dorian:
                    return new DorianMode(chordService);
                case ModeType.Minor:
                    return new AeolianMode(chordService);
                case ModeType.Phrygian:
                    return new PhrygianMode(chordService);
                case ModeType.Locrian:
                    return new LocrianMode(chordService);
                default:
                    throw new ArgumentException("Invlaid type: " + type);
            }
        }
    }
    
    
    /// <summary>
    /// Each subclass constructor assigns all seven positions exactly once: three Major, three Minor
    /// and one Diminished.
    /// </summary>
    public class LydianMode : AbstractMode
    {
        public LydianMode(ChordService chordService)
        : base(chordService)     
        {
            Major(1, Semitone.C);
            Major(5, Semitone.G);
            Major(2, Semitone.D);
            
            Minor(6, Semitone.A);
            Minor(3, Semitone.E);
            Minor(7, Semitone.B);
            
            Diminished(4, Semitone.FSharp);
            //(1C)  2D   3Em   #4F#dim   5G   6Am   7Bm   (8C)
        }
    }
    
    public class IonianMode : AbstractMode
    {
        public IonianMode(ChordService chordService)
        :base(chordService)     
        {
            Major(1, Semitone.C);
            Major(4, Semitone.F);
            Major(5, Semitone.G);
            
            Minor(2, Semitone.D);
            Minor(6, Semitone.A);
            Minor(3, Semitone.E);
            
            Diminished(7, Semitone.B);
            //(1C) I 2Dm I 3Em I 4F I 5G I 6Am I 7Bdim I (8C)
        }
    }
    
    public class MixolydianMode : AbstractMode
    {
        public MixolydianMode(ChordService chordService): base(chordService)     
        {
            Major(1, Semitone.C);
            Major(4, Semitone.F);
            Major(7, Semitone.BFlat);
            
            Minor(5, Semitone.G);
            Minor(2, Semitone.D);
            Minor(6, Semitone.A);
            
            Diminished(3, Semitone.E);
            //(1C) I 2Dm 3Edim 4F I 5Gm 6Am 7Bb I (8C)
        }
    }
    
    public class DorianMode : AbstractMode
    {
        public DorianMode(ChordService chordService)
        :base(chordService)     
        {
            Major(3, Semitone.EFlat);
            Major(7, Semitone.BFlat);
            Major(4, Semitone.F);
            
            Minor(1, Semitone.C);
            Minor(5, Semitone.G);
            Minor(2, Semitone.D);
            
            Diminished(6, Semitone.A);
            //(1C) I 2Dm 3Eb I 4F I 5Gm 6Adim 7Bb I (8C)
        }
    }

    public class AeolianMode : AbstractMode
    {
        public AeolianMode(ChordService chordService)
        :base(chordService)     
        {
            Major(6, Semitone.AFlat);
            Major(3, Semitone.EFlat);
            Major(7, Semitone.BFlat);
            
            Minor(4, Semitone.F);
            Minor(1, Semitone.C);
            Minor(5, Semitone.G);
            
            Diminished(2, Semitone.D);
            
            //(1C) I 2Ddim 3Eb I 4Fm I 5Gm 6Ab I 7Bb I (8C)
        }
    }

    public class PhrygianMode : AbstractMode
    {
        public PhrygianMode(ChordService chordService)
        :base(chordService)     
        {
            Major(2, Semitone.CSharp);
            Major(6, Semitone.AFlat);
            Major(3, Semitone.EFlat);
            
            Minor(7, Semitone.BFlat);
            Minor(4, Semitone.F);
            Minor(1, Semitone.C);
            
            Diminished(5, Semitone.G);
            
            //(1C) 2C# I 3Eb 4Fm I 5Gdim I 6Ab I 7Bbm I (8C)
        }
    }

    public class LocrianMode : AbstractMode
    {
        public LocrianMode(ChordService chordService)
        :base(chordService)     
        {
            Major(5, Semitone.FSharp);
            Major(2, Semitone.CSharp);
            Major(6, Semitone.AFlat);
            
            Minor(3, Semitone.EFlat);
            Minor(7, Semitone.BFlat);
            Minor(4, Semitone.F);
            
            Diminished(1, Semitone.C);
            
            //(1C) 2C# I 3Ebm 4Fm I 5F# I 6Ab I 7Bbm I (8C)
        }
    }
}
