/*
 * Loads a SWAN command file into an ordered list of item objects, exposes selected commands as
 * editable properties, and writes the list back to the same file. The constructor reads the file
 * at once. Continuation lines are joined and upper-cased. Each line is then matched against
 * keyword processors that set the public properties and return the item representing the line;
 * lines that match no keyword are kept verbatim as comment items. Processors put the same object
 * in a property collection and in the item list, so edits to those objects appear on save. Save
 * merges the collections back through UpdateItems, rewrites the INIT line, wraps long lines and
 * overwrites the file.
 */
using System.Collections.ObjectModel;
using System.Text;


namespace BriraTra.Swip.Swan.Project;

internal class SwanProjectFile
{
    /// <summary>
    /// Path read by the constructor and overwritten by Save.
    /// </summary>
    private readonly string fileName;
    /// <summary>
    /// Joined, upper-cased lines filled by GetFileContent; the same list is handed back to
    /// ReadFileInput.
    /// </summary>
    private readonly List<string> originalContent = [];
    /// <summary>
    /// Items in file order; Save concatenates their GetContent lines, so the position in this list
    /// is the position in the written file.
    /// </summary>
    private readonly List<SwanProjectFileItem> items = [];
    /// <summary>
    /// Tried in registration order for each line; the first keyword that prefixes the line handles
    /// it.
    /// </summary>
    private readonly List<KeywordProcessor> processors = [];

    public SwanProjectFile(string fileName)
    {
        // Collections are created before ReadFileInput because the processors add to them while
        // the file is read.
        this.BoundParameters = [];
        this.DensitySpectrumOutput = [];
        this.Block = [];
        this.ComputeElements = [];
        this.CurveNames = [];
        this.Frame = [];
        this.fileName = fileName;

        this.ReadFileInput();
    }

    public string? ProjectName { get; private set; }

    #region General section
    public SwanRunTypes ModeRunType { get; private set; }

    public SwanDimentionalTypes ModeRunDimension { get; private set; }

    public SwanProjectGeneralParameters? GeneralParameters { get; private set; }

    #endregion

    #region Grids
    public SwanProjectComputeGrid ComputeGrid { get; private set; }

    public SwanProjectForcing? Bathymetry { get; private set; }

    /// <summary>
    /// Setting Wind or WaterLevel to null before Save makes UpdateItems write the stored forcing
    /// item back as a $-prefixed line instead of as a command.
    /// </summary>
    public SwanProjectForcing? WaterLevel { get; set; }

    public SwanProjectForcing? Wind { get; set; }
    #endregion

    #region Forcing
    public string? Initialization { get; private set; }
    #endregion

    #region Wind
    public string ForcedWindVelocity { get; private set; }

    public string ForcedWindDirection { get; private set; }
    #endregion

    #region Hotstart
    public string? Hotstart { get; private set; }

    /// <summary>
    /// Chooses, in CreateInitLine, between writing Hotstart and writing INIT DEF.
    /// </summary>
    public bool IsHotstart { get; private set; }
    #endregion

    #region Boundary conditions
    /// <summary>
    /// Filled by both BOUNDSPEC and BOUNDNEST lines; Save enumerates it in UpdateItems, so it must
    /// not be null at that point.
    /// </summary>
    public Collection<SwanProjectBoundParameters>? BoundParameters { get; set; }
    #endregion

    #region Compute elements
    public Collection<SwanProjectFileCompute> ComputeElements { get; private set; }
    #endregion

    #region Frames
    public Collection<SwanProjectFileFrameParameters>? Frame { get; private set; }
    #endregion

    #region Blocks
    public Collection<SwanProjectFileBlockParameters>? Block { get; private set; }
    #endregion

    #region Curves
    public List<string> CurveNames { get; private set; }
    #endregion

    #region Spectrum output density
    public Collection<SwanProjectFileSpecout>? DensitySpectrumOutput { get; private set; }
    #endregion

    /// <summary>
    /// Only prepares the INIT HOTSTART text. It reaches the file when Save finds an INIT item to
    /// replace; if the file had no INIT line, nothing is written.
    /// </summary>
    public void SetHotFile(string filename)
    {
        this.IsHotstart = true;
        this.Hotstart = $"INIT HOTSTART '{filename}' {SwanGridFormatDatasReader.UNF}";
    }

    /// <summary>
    /// The order matters: the QUANTITY line and the collection updates reshape the item list before
    /// CreateInitLine looks up the INIT item and before the list is flattened and wrapped.
    /// </summary>
    public void Save()
    {
        if (this.Block.Count > 0)
        {
            // SingleOrDefault throws if more than one comment line starts with QUANT.
            SwanProjectFileItemComment? blockFile = this.items.OfType<SwanProjectFileItemComment>().SingleOrDefault(e => e.OriginalLine.StartsWith("QUANT", StringComparison.InvariantCultureIgnoreCase));
            string excv = string.Empty;
            if (blockFile != null)
            {
                _ = this.items.Remove(blockFile);
                string oldblock = blockFile.OriginalLine;
                // Keeps whatever follows the EXCV= token. For QUANTITY HS EXCV=-9 FMIN=0.05, the
                // space after EXCV= is found and excv becomes FMIN=0.05; with no space after
                // EXCV=, nothing is kept.
                int indexEXCV = oldblock.IndexOf("EXCV=");
                if (indexEXCV != -1)
                {
                    int indexEndEXCV = oldblock.IndexOf(' ', indexEXCV + 1);
                    if (indexEndEXCV != -1)
                    {
                        excv = oldblock.Substring(indexEndEXCV + 1, oldblock.Length - indexEndEXCV - 1);
                    }
                }
            }

            // Rebuilt from every current block's output type, so the quantity list follows the
            // Block collection; the exception value comes from Consts.
            blockFile = new SwanProjectFileItemComment($"QUANTITY {string.Join(" ", this.Block.Select(e => e.OutputType))} EXCV={Consts.ExceptionValue} {excv}");
            // First throws when the list holds no COMPUTE item, so a BLOCK edit needs a COMPUTE
            // line in the file.
            SwanProjectFileCompute? computeFile = this.items.OfType<SwanProjectFileCompute>().First(e => e != null);
            int indexBlocks = this.items.IndexOf(computeFile);

            // Inserting at index - 1 places the line ahead of the item just before COMPUTE, not
            // directly before COMPUTE.
            this.items.Insert(indexBlocks - 1, blockFile);
        }

        // A null entry marks a forcing as absent; UpdateItems then comments out the stored forcing
        // item that no longer appears among the non-null ones.
        Collection<SwanProjectForcing> forcings = [this.Bathymetry, this.Wind, this.WaterLevel];
        // Each call replaces every stored item of one type with the non-null members of the
        // matching collection.
        this.UpdateItems(forcings);
        this.UpdateItems(this.BoundParameters);
        this.UpdateItems(this.DensitySpectrumOutput);
        this.UpdateItems(this.Block);
        this.UpdateItems(this.Frame);
        this.UpdateItems(this.ComputeElements);

        this.CreateInitLine();

        // An item can return more than one line, so the lists are flattened before wrapping.
        List<string> content = FormatInput(this.items.SelectMany(i => i.GetContent()).ToList());

        StringBuilder sb = new();
        content.ForEach(l => sb.AppendLine(l));
        File.WriteAllText(this.fileName, sb.ToString());
    }

    /// <summary>
    /// Splits lines longer than 119 characters into continuation lines ending in &amp;, which
    /// GetFileContent joins again on reading; $ comment lines and shorter lines pass unchanged.
    /// </summary>
    private static List<string> FormatInput(List<string> lines)
    {
        List<string> content = [];

        const int lengthMax = 119;

        foreach (string l in lines)
        {
            // special case for comment line.
            if (l.StartsWith('$'))
            {
                content.Add(l);
                continue;
            }

            if (l.Length > lengthMax)
            {
                // Split on single spaces; words that must stay together are merged below before
                // packing.
                List<string> subs = [.. l.Split(' ')];

                // join words for DELT
                List<string> joinWords = subs.Where(e => e.TrimStart().StartsWith("DELT", StringComparison.InvariantCultureIgnoreCase)).ToList();
                // A word starting with DELT absorbs the next word, so a step value and its unit,
                // as in DELTBLK=1 HR, never land on different lines.
                foreach (string w in joinWords)
                {
                    int index = subs.IndexOf(w);

                    subs[index] += " " + subs[index + 1];
                    subs.RemoveAt(index + 1);
                }

                //quote
                char quote = ('\'');
                // A word holding exactly one quote opens a quoted string; following words are
                // merged into it up to the one ending in a quote, so a quoted path with spaces is
                // not split.
                List<string> quotedWords = subs.Where(e => e.Count(a => a == quote) == 1).ToList();
                foreach (string w in quotedWords)
                {
                    bool closed = false;
                    int index = subs.IndexOf(w);
                    // The closing word of a pair is also in quotedWords; once merged it is gone
                    // from subs, IndexOf returns -1, and the index check skips it.
                    while (!closed && index >= 0)
                    {
                        subs[index] += " " + subs[index + 1];
                        if (subs[index + 1].TrimEnd().EndsWith(quote.ToString()))
                        {
                            closed = true;
                        }
                        subs.RemoveAt(index + 1);
                    }
                }

                int lengthToAdd = 0;
                string lastLine = string.Empty;
                if (lengthToAdd != l.Length)
                {
                    foreach (string sub in subs)
                    {
                        // A word that would bring the line to 118 characters or more starts a new
                        // line. For a 110-character line and an 8-character word, 110 + 8 = 118 >=
                        // 118, so the 110 characters are emitted with a trailing &.
                        if (lastLine.Length + sub.Length >= lengthMax - 1)
                        {
                            // The last word keeps its trailing space; on reading, only the & is
                            // removed, and that space separates it from the first word of the next
                            // line.
                            lastLine += "&";
                            content.Add(lastLine);
                            lastLine = string.Empty;
                        }

                        lastLine += $"{sub} ";
                    }

                    // The remaining words form the final piece, without &.
                    content.Add(lastLine);
                }
            }
            else
            {
                content.Add(l);
            }
        }

        return content;
    }

    /// <summary>
    /// Throws FileNotFoundException before anything is parsed; processors are registered after the
    /// lines are loaded and before matching starts.
    /// </summary>
    private void ReadFileInput()
    {
        if (!File.Exists(this.fileName))
        {
            throw new FileNotFoundException(this.fileName);
        }

        List<string> lines = this.GetFileContent();
        this.ProcessGeneralSection();

        for (int i = 0; i < lines.Count; i++)
        {
            string l = lines[i];

            bool found = false;
            foreach (KeywordProcessor processor in this.processors)
            {
                if (l.StartsWith(processor.Keyword, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The processor receives the rest of the file from the matched line on;
                    // multi-line processors read lines[0] and lines[1].
                    string[] nextLines = lines.Skip(i).ToArray();
                    SwanProjectFileItem processed = processor.Process(nextLines);
                    this.items.Add(processed);

                    // Skips the lines the item took over: an item returning two lines advances i
                    // once more, so its second line is not read again as a separate item.
                    for (int c = processed.GetContent().Length; c > 1; c--)
                    {
                        i++;
                    }

                    found = true;
                    break;
                }
            }

            // Unmatched lines are kept verbatim. HOTFILE lines are dropped; a COMPUTE item with
            // CreateHotFile set writes a new one.
            if (!found && !l.TrimStart().StartsWith("HOTFILE", StringComparison.InvariantCultureIgnoreCase))
            {
                this.items.Add(new SwanProjectFileItemComment(l));
            }
        }
    }

    /// <summary>
    /// Each physical line is trimmed and appended. While the text ends in &amp; or _, every &amp;
    /// is removed, trailing _ are trimmed, and the next line is appended with no added space. For
    /// 'A B &amp;' followed by 'C', the result is 'A B C'. Finished lines are upper-cased,
    /// including quoted names.
    /// </summary>
    private List<string> GetFileContent()
    {
        string[] fileLines = File.ReadAllLines(this.fileName);
        string currentLine = string.Empty;

        foreach (string l in fileLines)
        {
            currentLine += l.Trim();

            if (currentLine.EndsWith("&") || currentLine.EndsWith("_"))
            {
                currentLine = currentLine.Replace("&", string.Empty).TrimEnd('_');
            }
            else
            {
                this.originalContent.Add(currentLine.ToUpper());
                currentLine = string.Empty;
            }
        }

        return this.originalContent;
    }

    private void ProcessGeneralSection()
    {
        this.RegisterProcessor("PROJECT", (line) =>
        {
            // Second space-separated token without quotes: PROJECT 'BAY' '1' gives BAY.
            this.ProjectName = line.Split(' ')[1].Trim('\'');
            return new SwanProjectFileItemComment(line);
        });

        this.RegisterProcessor("MODE", (line) =>
        {
            string[] parts = line.Split(' ');
            // Needs at least three tokens. MODE NONSTAT TWOD gives NONSTAT and TwoDim; any second
            // token other than STAT means NONSTAT, and any third token other than TWOD means
            // OneDim.
            this.ModeRunType = parts[1].Equals("STAT", StringComparison.InvariantCultureIgnoreCase) ? SwanRunTypes.Stationary : SwanRunTypes.NONSTAT;
            this.ModeRunDimension = parts[2].Equals("TWOD", StringComparison.InvariantCultureIgnoreCase) ? SwanDimentionalTypes.TwoDim : SwanDimentionalTypes.OneDim;
            return new SwanProjectFileItemComment(line);
        });

        this.RegisterProcessor("SET", (line) =>
        {
            this.GeneralParameters = new SwanProjectGeneralParameters(line);
            return this.GeneralParameters;
        });

        this.RegisterMultiLineProcessor("CGRID", (lines) =>
        {
            // The matched line and the line after it together form the item.
            this.ComputeGrid = new SwanProjectComputeGrid(lines[0], lines[1]);
            return this.ComputeGrid;
        });

        this.RegisterMultiLineProcessor("INPGRID BOT", (lines) =>
        {
            this.Bathymetry = new SwanProjectForcing(lines[0], lines[1]);
            return this.Bathymetry;
        });

        this.RegisterMultiLineProcessor("INPGRID WLEV", (lines) =>
        {
            this.WaterLevel = new SwanProjectForcing(lines[0], lines[1]);
            return this.WaterLevel;
        });

        this.RegisterMultiLineProcessor("INPGRID WI", (lines) =>
        {
            this.Wind = new SwanProjectForcing(lines[0], lines[1]);
            return this.Wind;
        });

        this.RegisterProcessor("WIND", (line) =>
        {
            this.ForcedWindVelocity = line.Split(' ')[1].Trim('\'');
            this.ForcedWindDirection = line.Split(' ')[2].Trim('\'');
            // The WIND line is replaced by an empty comment item, so it is saved as a blank line;
            // its two values are kept only in the properties.
            return new SwanProjectFileItemComment(string.Empty);
        });

        this.RegisterProcessor("INIT", (line) =>
        {
            string level = line.Split(' ')[1].Trim('\'');
            // Reset on every INIT line, so the last INIT line decides.
            this.IsHotstart = false;

            // HOT also matches HOTSTART; the whole line is kept and written back by
            // CreateInitLine.
            if (level.StartsWith("HOT"))
            {
                this.Hotstart = line;
                this.IsHotstart = true;
            }

            return new SwanProjectFileItemComment(line);
        });

        this.RegisterProcessor("BOUNDSPEC", (line) =>
        {
            SwanProjectBoundParameters itemBoundParameter = new(line);
            this.BoundParameters.Add(itemBoundParameter);
            return itemBoundParameter;
        });

        this.RegisterProcessor("BOUNDNEST", (line) =>
        {
            SwanProjectBoundParameters itemBoundParameter = new(line);
            this.BoundParameters.Add(itemBoundParameter);
            return itemBoundParameter;
        });

        this.RegisterProcessor("CURVE", (line) =>
        {
            this.CurveNames.Add(line.Split(' ')[1].Trim('\''));
            return new SwanProjectFileItemComment(line);
        });

        this.RegisterProcessor("SPECOUT", (line) =>
        {
            SwanProjectFileSpecout itemSpecout = new(line);
            this.DensitySpectrumOutput.Add(itemSpecout);
            return itemSpecout;
        });

        this.RegisterProcessor("FRAME", (line) =>
        {
            SwanProjectFileFrameParameters frame = new(line);
            this.Frame.Add(frame);
            return frame;
        });

        this.RegisterProcessor("BLOCK", (line) =>
        {
            SwanProjectFileBlockParameters block = new(line);
            this.Block.Add(block);
            return block;
        });

        this.RegisterProcessor("COMPUTE", (line) =>
        {
            SwanProjectFileCompute compute = new(line);
            this.ComputeElements.Add(compute);
            return compute;
        });
    }

    private void RegisterProcessor(string keyword, Func<string, SwanProjectFileItem> processor) => this.processors.Add(new KeywordProcessor(keyword, processor));

    private void RegisterMultiLineProcessor(string keyword, Func<string[], SwanProjectFileItem> multiLinesProcessor) => this.processors.Add(new KeywordProcessor(keyword, multiLinesProcessor));

    /// <summary>
    /// Replaces every stored item of type TItem with the non-null members of updatedItems. They are
    /// placed where the first stored item of that type was, or, when none was stored, ahead of the
    /// line preceding COMPUTE. A null member switches on commenting: stored items missing from the
    /// non-null members are kept as $ lines instead of being dropped.
    /// </summary>
    private void UpdateItems<TItem>(Collection<TItem>? updatedItems) where TItem : SwanProjectFileItem
    {
        TItem? existingItem = this.items.OfType<TItem>().FirstOrDefault(e => e != null);
        IEnumerable<TItem> newItems = updatedItems.Where(e => e != null);
        IEnumerable<TItem> nullItems = updatedItems.Where(e => e == null);
        List<SwanProjectFileItem> content = [];

        // For forcings [bathymetry, null, water level] with bathymetry, wind and water-level items
        // stored, only the wind item is missing from newItems, so it becomes '$ ' plus its
        // original line.
        if (nullItems.Count() > 0)
        {
            List<SwanProjectFileItemComment> comments = [];
            foreach (TItem item in this.items.OfType<TItem>().Except(newItems))
            {
                string newLine = $"$ {item.OriginalLine}";
                comments.Add(new SwanProjectFileItemComment(newLine));
            }

            content.AddRange(comments);
        }

        content.AddRange(newItems);

        if (existingItem != null)
        {
            // existingItem is the first item of the type, so RemoveAll deletes nothing before it
            // and the index still marks where the group began.
            int index = this.items.IndexOf(existingItem);
            _ = this.items.RemoveAll(e => e is TItem);
            this.items.InsertRange(index, content);
        }
        else
        {
            // Insert content before compute element
            SwanProjectFileCompute? computeElements = this.items.OfType<SwanProjectFileCompute>().First(e => e != null);
            int indexCompute = this.items.IndexOf(computeElements);
            // First throws without a COMPUTE item; index - 1 puts the group ahead of the line just
            // before COMPUTE.
            this.items.InsertRange(indexCompute - 1, content);
        }
    }

    /// <summary>
    /// Replaces the first item whose line starts with INIT by INIT DEF or by the stored hotstart
    /// line; without an INIT item, no INIT line is written.
    /// </summary>
    private void CreateInitLine()
    {
        SwanProjectFileItem? swanInitLine = this.items.FirstOrDefault(e => e.OriginalLine.StartsWith("init", StringComparison.InvariantCultureIgnoreCase));
        if (swanInitLine == null)
        {
            return;
        }

        int indexInit = this.items.IndexOf(swanInitLine);
        string content = "INIT DEF";
        if (this.IsHotstart)
        {
            content = this.Hotstart!;
        }

        this.items.RemoveAt(indexInit);
        this.items.Insert(indexInit, new SwanProjectFileItemComment(content));
    }

    /// <summary>
    /// Pairs a keyword with either a one-line or a multi-line function; the chosen constructor sets
    /// exactly one of the two.
    /// </summary>
    private class KeywordProcessor
    {
        private readonly Func<string, SwanProjectFileItem>? processor;

        private readonly Func<string[], SwanProjectFileItem>? multiLinesProcessor;

        public KeywordProcessor(string keyword, Func<string, SwanProjectFileItem> processor)
        {
            this.Keyword = keyword;
            this.processor = processor;
        }

        public KeywordProcessor(string keyword, Func<string[], SwanProjectFileItem> multiLinesProcessor)
        {
            this.Keyword = keyword;
            this.multiLinesProcessor = multiLinesProcessor;
        }

        public string Keyword { get; private set; }

        /// <summary>
        /// A one-line processor only sees lines[0].
        /// </summary>
        public SwanProjectFileItem Process(string[] lines) => this.processor != null ? this.processor(lines[0]) : this.multiLinesProcessor!(lines);
    }
}
