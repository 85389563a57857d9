namespace DeviceApp.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    /// <summary>
    /// Gear definitions read once from the embedded gears resource when constructed; list order
    /// follows the file order, which GetModelIndex returns.
    /// </summary>
    public class GearsDefinitionData
    {
        private List<Gear> GearList { get; } = new List<Gear>();

        public IEnumerable<string> Models
        {
            get
            {
                return this.GearList.Select(x => x.Model);
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public GearsDefinitionData()
        {
            this.ReadGearsSettings();
        }

        /// <summary>
        /// Return the number of the model.
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="isFrontSingle"></param>
        /// <returns></returns>
        public int GetModelIndex(int modelNumber, bool isFrontSingle)
        {
            // Returns -1 when no model matches the number and single flag.
            return this.GearList.FindIndex(item => item.ModelNumber == modelNumber && item.IsFrontSingle == isFrontSingle);
        }

        /// <summary>
        /// Returns the gear information.
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="isFrontSingle"></param>
        /// <returns></returns>
        public Gear GetGear(int modelNumber, bool isFrontSingle) => this.GearList.First(x => x.ModelNumber == modelNumber && x.IsFrontSingle == isFrontSingle);

        /// <summary>
        /// Returns the gear information.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public Gear GetGear(string model) => this.GearList.First(x => x.Model == model);

        /// <summary>
        /// Read the gear settings.
        /// </summary>
        private void ReadGearsSettings()
        {
            var resourceName = "DeviceApp.Resource.xml.gears.xml";
            using (var stream = typeof(GearsDefinitionData).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
            {
                var doc = XDocument.Load(stream);
                foreach (var element in doc.Element("gears").Elements("gear"))
                {
                    var model = element.Attribute("model").Value;
                    // The model number is the text before "-speed", e.g. "11-speed single" gives
                    // 11; a model without a number prefix makes int.Parse throw.
                    var modelNumber = int.Parse(Regex.Replace(model, "-speed.*", string.Empty));

                    // chain rings
                    var chainRings = element.Element("chain_rings").Elements("chain_ring").Select(chainRing =>
                    {
                        var outer = ToIntGearString(chainRing.Attribute("outer").Value);
                        var inner = ToIntGearString(chainRing.Attribute("inner").Value);
                        return new Gear.ChainRing(outer, inner);
                    });

                    // sprockets
                    IEnumerable<Gear.Sprocket> sprockets = null;
                    if (!model.Contains("single"))
                    {
                        // multi
                        sprockets = element.Element("sprockets").Elements("sprocket").Select(sprocket =>
                        {
                            var top = ToIntGearString(sprocket.Attribute("top").Value);
                            var low = ToIntGearString(sprocket.Attribute("low").Value);
                            // Sprocket list order is low, the detail values, then top, e.g. low
                            // 11, details 13 15, top 28 gives 11,13,15,28; Low and Top read the
                            // first and last entry.
                            var details = sprocket.Element("details").Elements("detail").Select(x => ToIntGearString(x.Value)).ToList();
                            details.Add(top);
                            details.Insert(0, low);
                            return new Gear.Sprocket(details);
                        });
                    }
                    else
                    {
                        // single (Same as multi)
                        sprockets = new List<Gear.Sprocket>(this.GearList.Find(g => g.ModelNumber == modelNumber).GetSprocketList());
                    }

                    var gear = new Gear(model, chainRings, sprockets);
                    this.GearList.Add(gear);
                }
            }
        }

        /// <summary>
        /// Converts XElement gear values to int
        /// </summary>
        private static int ToIntGearString(string value)
            => int.Parse(value.TrimEnd('T'));

        /// <summary>
        /// Gear class
        /// </summary>
        public class Gear
        {
            private readonly IList<ChainRing> chainRingList;
            private readonly IList<Sprocket> sprocketList;

            /// <summary>
            /// Gets the model name.
            /// </summary>
            public string Model { get; }

            /// <summary>
            /// Gets whether it is a single: isFront.
            /// </summary>
            public bool IsFrontSingle { get; }

            /// <summary>
            /// Gets the model number.
            /// </summary>
            public int ModelNumber { get; }

            /// <summary>
            /// The constructor
            /// </summary>
            public Gear(string model, IEnumerable<ChainRing> chainRings, IEnumerable<Sprocket> sprockets)
            {
                this.Model = model;
                // Must test the same "single" marker that the loader uses to pick how sprockets
                // are read.
                this.IsFrontSingle = model.Contains("single");
                this.ModelNumber = int.Parse(Regex.Replace(model, "-speed.*", string.Empty));

                this.chainRingList = chainRings.ToList();
                this.sprocketList = sprockets.ToList();
            }

            /// <summary>
            /// Returns the default value of sprocket detail list.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetDefaultSprocketDetails() => this.sprocketList.First().DetailList;

            /// <summary>
            /// Returns the default value of the chain ring.
            /// </summary>
            /// <returns></returns>
            public ChainRing GetDefaultChainRing() => this.chainRingList.First();

            /// <summary>
            /// Returns the numeric list of Outer.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetOuterForPicker()
            {
                return this.chainRingList.Select(x => x.Outer).Distinct();
            }

            /// <summary>
            /// Returns the numeric list of Inner.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetInnerForPicker(int outer)
            {
                // Lists every inner ring paired with the given outer ring; empty if the outer
                // value is unknown.
                return this.chainRingList.Where(x => x.Outer == outer).Select(x => x.Inner);
            }

            /// <summary>
            /// Return whether the parameter (outer, inner) matches the factory settings.
            /// </summary>
            /// <param name="outer"></param>
            /// <param name="inner"></param>
            public bool IsDefaultChainRings(int outer, int inner)
            {
                return this.chainRingList.Any(x => x.Outer == outer && x.Inner == inner);
            }

            /// <summary>
            /// Return whether the parameter (list) matches the factory settings.
            /// </summary>
            /// <param name="list"></param>
            public bool IsDefaultSprockets(IEnumerable<int> list)
            {
                // Compares the whole ordered list, low first and top last, so the caller must pass
                // the same order.
                return this.sprocketList.Any(x => x.DetailList.SequenceEqual(list));
            }

            /// <summary>
            /// Returns the numeric list of Top.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetTopForPicker()
            {
                return this.sprocketList.Select(x => x.Top).Distinct();
            }

            /// <summary>
            /// Returns the numeric list of Low.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetLowForPicker(int top)
            {
                return this.sprocketList.Where(x => x.Top == top).Select(x => x.Low);
            }

            /// <summary>
            /// Returns the list of Detail.
            /// </summary>
            /// <returns></returns>
            public IEnumerable<int> GetSprocketDetails(int top, int low)
            {
                // Returns an empty list rather than null when no sprocket has this top and low.
                return this.sprocketList.FirstOrDefault(x => x.Top == top && x.Low == low)?.DetailList ?? new List<int>();
            }

            public IList<Sprocket> GetSprocketList() => this.sprocketList;

            public class ChainRing
            {
                public int Outer { get; }

                public int Inner { get; }

                public ChainRing(int outer, int inner)
                {
                    this.Outer = outer;
                    this.Inner = inner;
                }
            }

            public class Sprocket
            {
                private readonly List<int> detailList;

                /// <summary>
                /// Throws on an empty detail list.
                /// </summary>
                public int Top => this.DetailList.Last();

                public int Low => this.DetailList.First();

                public IEnumerable<int> DetailList => this.detailList.AsEnumerable();

                public Sprocket(IEnumerable<int> detail)
                {
                    this.detailList = detail.ToList();
                }
            }
        }
    }
}
