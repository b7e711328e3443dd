/*
 * Import model for one song section: its SectionType and its list of chords.
 */
using System;
using System.Collections.Generic;
using Zendelix.Sequencer;

namespace Zendelix.Dto.Import
{
    public class Section
    {
        public List<Chord> Chords { get; set; }
        public SectionType Type { get; set; }
    }
}
