/*
 * Top-level import model of a song: tempo, time signature as Numerator and Denumerator, name, a
 * key made of tone, semitone and optional type id, and the list of sections that hold chords.
 */
using System;
using System.Collections.Generic;
using Zendelix.Services;

namespace Zendelix.Dto.Import
{
    public class Song
    {
        public string Type { get; set; }
        public int Tempo { get; set; }
        public int Numerator { get; set; }
        public int Denumerator { get; set; }
        public string Name { get; set; }
        public int KeyTone { get; set; }
        public Semitone KeySemitone { get; set; }
        public int? KeyTypeId { get; set; }
        public List<Section> Sections { get; set; }
    }
}
