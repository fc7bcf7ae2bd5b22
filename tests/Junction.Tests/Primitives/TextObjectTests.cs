/*
 * Tests for the objects that gather display text into word lists, and for the texture file-name
 * mapping. WordList on help pages, mission messages and planet descriptions is expected to return
 * each distinct word once, in a fixed field order. Utils.AddWords is tested directly for its
 * splitting and de-duplication. Paragraph and sentence clones are checked for independence from
 * the source. The texture tests write empty files into a private temp folder so that map lookups
 * can find them beside a base texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Junction.Primitives;
using Junction.Primitives.Textures;
using Xunit;

namespace Junction.Tests.Primitives
{
    public class HelpWordTests
    {
        [Fact]
        public void WordList_TakesTitleCellsThenAnchors()
        {
            HelpObject help = new HelpObject { Title = "Shield Energy" };
            Row row = new Row();
            // ImageKey text is not collected. Semicolons and full stops are dropped as separators,
            // but apostrophes, braces and hyphens stay part of a word.
            row.Cells.Add(new Cell { Content = "Energy drains; shield's {power} re-charges.", ImageKey = "hidden" });
            // An image cell with empty content adds nothing, and its Model name is not collected
            // either.
            row.Cells.Add(new Cell { CellType = Cell.EnumCellType.Image, Model = "ship", Content = "" });
            help.Rows.Add(row);
            help.Anchors.Add(new Anchor { Caption = "See Lasers", HelpKey = "lasers" });

            // Order is title, then cell text, then anchor captions. "Energy" appears in both title
            // and cell but is listed once, and HelpKey is never included.
            Assert.Equal(new List<string> { "Shield", "Energy", "drains", "shield's", "{power}", "re-charges", "See", "Lasers" }, help.WordList());
        }

        [Fact]
        public void AddWords_KeepsFirstAppearanceOnly()
        {
            List<string> words = new List<string> { "alpha" };
            // Commas, double spaces and tabs all separate words. "alpha" was already present and
            // the second "beta" is a repeat, so only beta and gamma are appended.
            global::Junction.Primitives.Utils.AddWords(ref words, "beta, alpha  beta\tgamma");
            Assert.Equal(new List<string> { "alpha", "beta", "gamma" }, words);
            // Empty and punctuation-only input add no words.
            global::Junction.Primitives.Utils.AddWords(ref words, "");
            global::Junction.Primitives.Utils.AddWords(ref words, "...");
            Assert.Equal(3, words.Count);
            // Digits stay inside a word.
            global::Junction.Primitives.Utils.AddWords(ref words, "x2");
            Assert.Equal("x2", words[3]);
        }
    }

    public class MissionMessageTests
    {
        /// <summary>
        /// Builds a paragraph with a single sentence slot whose options are the given strings.
        /// </summary>
        static ParagraphObject Paragraph(params string[] options)
        {
            ParagraphObject p = new ParagraphObject();
            p.AddSentence(options);
            return p;
        }

        [Fact]
        public void WordList_GoesFromToBodySuccessArtifact()
        {
            MissionMessageObject message = new MissionMessageObject
            {
                MessageTo = Paragraph("Captain"),
                MessageFrom = Paragraph("Admiral", "Governor"),
                Message = Paragraph("Escort the convoy"),
                MessageSuccess = Paragraph("Well done Captain"),
                MessageartifactAwarded = Paragraph("Relic")
            };
            // From comes before To even though To is set first in the initializer, and both
            // options of the From slot are included.
            Assert.Equal(new List<string> { "Admiral", "Governor", "Captain", "Escort", "the", "convoy", "Well", "done", "Relic" }, message.WordList());
        }

        [Fact]
        public void Paragraph_SlotsAndDeepClone()
        {
            ParagraphObject p = new ParagraphObject();
            p.AddSentence("Hello");
            p.AddSentence("there", "you");
            Assert.Equal(2, p.List.Count);
            Assert.Equal(2, p.List[1].List.Count);
            // Words writes every option of every slot, each followed by a space; an empty
            // paragraph yields an empty string.
            Assert.Equal("Hello there you ", p.Words());
            Assert.Equal(string.Empty, new ParagraphObject().Words());

            // The clone is deep: adding to the copy's slot list and to the copy itself leaves p
            // unchanged.
            ParagraphObject copy = p.Clone();
            copy.List[1].List.Add("all");
            copy.AddSentence("again");
            Assert.Equal("Hello there you ", p.Words());
            Assert.Equal("Hello there you all again ", copy.Words());

            // Cloning a single picker also copies its option list.
            SentencePicker picker = p.List[0].Clone();
            picker.List[0] = "Bye";
            Assert.Equal("Hello", p.List[0].List[0]);
        }
    }

    public class PlanetDescriptionTests
    {
        [Fact]
        public void WordList_CollectsEverySentence()
        {
            PlanetDescriptionPipelineObject planet = new PlanetDescriptionPipelineObject
            {
                List = new List<PlanetDescriptionPipelineSentence>
                {
                    new PlanetDescriptionPipelineSentence { SentenceType = PlanetDescriptionPipelineSentence.SentenceTypeEnum.PopulationHigh, Sentence = new List<string> { "A crowded world", "Teeming cities" } },
                    new PlanetDescriptionPipelineSentence { SentenceType = PlanetDescriptionPipelineSentence.SentenceTypeEnum.IsGaseous, Sentence = new List<string> { "A gaseous world" } }
                }
            };
            // "A" and "world" repeat across sentences but are listed once; the sentence type
            // contributes no words.
            Assert.Equal(new List<string> { "A", "crowded", "world", "Teeming", "cities", "gaseous" }, planet.WordList());
        }
    }

    public class TextureNameTests
    {
        [Fact]
        public void AssociatedMapTexture_FindsTheMapBesideTheTexture()
        {
            // A unique folder keeps runs apart, and the finally block removes it recursively even
            // when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "junction-tex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The files are empty; the lookups only need them to be present.
                File.WriteAllText(Path.Combine(dir, "hull.png"), "");
                File.WriteAllText(Path.Combine(dir, "hull_normal.png"), "");
                File.WriteAllText(Path.Combine(dir, "hull_spec.png"), "");
                File.WriteAllText(Path.Combine(dir, "hull-red_spec.png"), "");

                string hull = Path.Combine(dir, "hull.png");
                // Normal adds "_normal" before the extension, while Diffuse returns the input path
                // itself.
                Assert.Equal(Path.Combine(dir, "hull_normal.png"), FileNameMappings.AssociatedMapTexture(hull, FileNameMappings.TextureTypeEnum.Normal));
                Assert.Equal(hull, FileNameMappings.AssociatedMapTexture(hull, FileNameMappings.TextureTypeEnum.Diffuse));
                // A dashed name first tries its own map, then the part before the dash.
                string red = Path.Combine(dir, "hull-red.png");
                Assert.Equal(Path.Combine(dir, "hull-red_spec.png"), FileNameMappings.AssociatedMapTexture(red, FileNameMappings.TextureTypeEnum.Specular));
                // No hull-red_normal.png exists, so the name truncated at the dash, "hull", is
                // tried and hull_normal.png is found.
                Assert.Equal(Path.Combine(dir, "hull_normal.png"), FileNameMappings.AssociatedMapTexture(red, FileNameMappings.TextureTypeEnum.Normal));
                // Neither name has a glow map, so the default file in the same folder is expected,
                // though no such file was written.
                Assert.Equal(Path.Combine(dir, "default_glow.jpg"), FileNameMappings.AssociatedMapTexture(red, FileNameMappings.TextureTypeEnum.Glow));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void DefaultAndTruncatedNames()
        {
            // The default name is "default", plus the map suffix, plus ".jpg"; Diffuse has no
            // suffix.
            Assert.Equal(Path.Combine("tex", "default_normal.jpg"), FileNameMappings.DefaultMapTexture("tex", FileNameMappings.TextureTypeEnum.Normal));
            Assert.Equal(Path.Combine("tex", "default.jpg"), FileNameMappings.DefaultMapTexture("tex", FileNameMappings.TextureTypeEnum.Diffuse));
            // TruncateName cuts at the dash and drops the extensions too. A name with no dash is
            // unchanged, and a leading dash does not truncate.
            Assert.Equal("hull", FileNameMappings.TruncateName("hull-red.v2.png"));
            Assert.Equal("hull", FileNameMappings.TruncateName("hull"));
            Assert.Equal("-x", FileNameMappings.TruncateName("-x"));
        }
    }
}
