/*
 * Loads the game's static data tables from the table asset bundle and serves lookups by row id.
 * Each row type gets its own Dictionary<int, T>, keyed by the row's first column and kept in one
 * map keyed by the row type. initLoad reads each comma-separated text asset line by line and hands
 * every data row to a per-table parser, which builds a record and adds it. It hands the other text
 * assets as readers to loaders in other classes, then releases the bundle. The guild records at
 * the top compute their counts and costs on each read by looking up store and scene rows through
 * this manager, so those tables must be loaded before the properties are used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace SOLVATOR
{
    /// <summary>
    /// One row of GuildMissionTable. storeID is tested before mapID in every property, so a row
    /// with both set acts as a store mission, and a row with neither gives 0, 0 and null.
    /// </summary>
    public class GuildMissionInfoTab
    {
        public int id;
        public string name;
        public string icon;
        public int storeID;//工会战，日常活动
        public int mapID;
        public string desc;

        public int remainCount
        {
            // The store branch returns the store item's own remaining count, or 0 when LocalMng
            // has no item for it. The map branch subtracts the first map's pass count from
            // maxCount and clamps the result to the range 0..maxCount.
            get
            {
                if (storeID > 0)
                {
                    var store = LocalMng.Instance.getStoreItem(storeID);
                    return store == null ? 0 : store.remainCount;
                }
                else if (mapID > 0)
                {
                   SceneInfoTab sceneTab = ResTableMng.Instance.getInfo<SceneInfoTab>(mapID);
                    var mapList = LocalMng.Instance.getMapList(sceneTab.difficulty, sceneTab.section);
                    var count = mapList == null || mapList.maps == null ? 0 : mapList.maps.Count;
                    // Only maps[0] is read. A null pass count counts as 0, and an empty or missing
                    // list also gives 0, so the full maxCount remains.
                    var hadPassCount = count > 0 ? (mapList.maps[0].hadPassCount ?? 0) : 0;
                    // With enterCount 5, a pass count of 2 gives 3, and a pass count of 7 gives
                    // -2, which is clamped to 0.
                    return Mathf.Clamp(maxCount - (int)hadPassCount, 0, maxCount);
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// This is the upper bound used by remainCount. For maps, enterCount is set only when the
        /// scene's column 11 holds a value, so it is 0 when that column is empty.
        /// </summary>
        public int maxCount
        {
            get
            {
                if (storeID > 0)
                {
                    StoreInfoTab storeTab = ResTableMng.Instance.getInfo<StoreInfoTab>(storeID);
					return storeTab.buyCountWithVIP;
                }
                else if (mapID > 0)
                {
                    SceneInfoTab sceneTab = ResTableMng.Instance.getInfo<SceneInfoTab>(mapID);
                    return sceneTab.enterCount;
                }
                else
                    return 0;
            }
        }

        /// <summary>
        /// Only store-based missions have a price. Map-based rows and rows with neither id return
        /// null, so callers must allow for null. The store row's singlePrice object is returned as
        /// it is.
        /// </summary>
        public CommonFlagData costFlagData
        {
            get
            {
                if (storeID > 0)
                {
                    StoreInfoTab storeTab = ResTableMng.Instance.getInfo<StoreInfoTab>(storeID);
                    return storeTab.singlePrice; 
                }
                else
                    return null;
            }
        }
    }

    /// <summary>
    /// One row of the GuildBossReward asset: personNum comes from column 1 and rewardPercent from
    /// column 2.
    /// </summary>
    public class GuildBossTotalReward
    {
        public int id;
        public int personNum;
        public int rewardPercent;
    }

    public class GuildBossTopReward
    {
        public int id;
        public int baseReward;
        /// <summary>
        /// The row id doubles as the rank, so the table's ids must be the rank numbers.
        /// </summary>
        public int rank
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Built on the first read of baseRewardFlagData and then reused, so a later change to
        /// baseReward is not reflected once it has been read.
        /// </summary>
        CommonFlagData _baseRewardFlagData;
        public CommonFlagData baseRewardFlagData
        {
            get
            {
                if (_baseRewardFlagData == null)
                {
                    _baseRewardFlagData = new CommonFlagData(CommonFlag.GOLD, baseReward);
                }
                return _baseRewardFlagData;
            }
        }
    }

    /// <summary>
    /// 游戏静态资源表管理
    /// </summary>
    public class ResTableMng : MonoSingleton<ResTableMng>
    {
        //每张表独立一个容器
        Dictionary<Type, object> m_resTableSet = new Dictionary<Type, object>();

        /// <summary>
        /// Set by initLoad only while it is still 0, so it keeps the version of the first load that
        /// found a bundle. FinalLoadVersion asks the resource manager for the current version on
        /// each read.
        /// </summary>
        public int FirstLoadVersion { get; private set; }

        public int FinalLoadVersion
        {
            get
            {
                return WWWResourceMng.Instance.getRes(WWWResourceMng.K_TABLE).version;
            }
        }

        /// <summary>
        /// Creates the table on first request, even for a plain read, so lookups made before
        /// loading find an empty table instead of failing. The 'as' cast holds because the only
        /// value ever stored under typeof(T) is the Dictionary&lt;int, T&gt; created here.
        /// </summary>
        public Dictionary<int, T> getTable<T>()
        {
            Type tableType = typeof(T);
            if(!m_resTableSet.ContainsKey(tableType))
            {
                m_resTableSet.Add(tableType, new Dictionary<int, T>());
            }
            
            return m_resTableSet[tableType] as Dictionary<int, T>;
        }

        /// <summary>
        /// On a missing id it logs the type and id and returns default(T), which is null for class
        /// row types. Use tryGetInfo or hasKey when a miss is expected and should not be logged.
        /// </summary>
        public T getInfo<T>(int id)
        {
            Dictionary<int, T> table = this.getTable<T>();
            if(table.ContainsKey(id))
            {
                return table[id];
            }
            else
            {
                d.DebugLog.Log(D.z.Error, string.Format("getInfo() table {0} not has key: {1}", typeof(T), id));
                return default(T);
            }
        }

        /// <summary>
        /// This is true as soon as any getTable call has created the container, even if no rows
        /// were loaded, so it does not show that a table has data.
        /// </summary>
        public bool hasTable<T>()
        {
            return m_resTableSet.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Same lookup as getInfo, but without logging or returning the row.
        /// </summary>
        public bool hasKey<T>(int id)
        {
            Dictionary<int, T> table = this.getTable<T>();
            return table.ContainsKey(id);
        }

        /// <summary>
        /// value is default(T) on a miss, and nothing is logged.
        /// </summary>
        public bool tryGetInfo<T>(int id, out T value)
        {
            Dictionary<int, T> table = this.getTable<T>();
            return table.TryGetValue(id, out value);
        }

        //系统启动时第一时间加载
        public void initLoad()
        {
            //表资源
            d.BundleRes tableRes = WWWResourceMng.Instance.getRes(WWWResourceMng.K_TABLE);
            // Without a bundle, nothing is loaded, FirstLoadVersion is left untouched and the
            // resource is not released.
            AssetBundle tableSet = tableRes.bundle;
            if(tableSet == null)
            {
                return;
            }

            //ID相关表

            loadTable<ModelInfoTab>(tableSet, "ModelTable", loadModelTable);
            loadTable<BoneEffectInfoTab>(tableSet, "BoneEffectTable", loadBoneEffectTable);

            loadTable<ItemInfoTab>(tableSet, "ItemTable", loadItemTable);
            loadTable<ItemGroupInfoTab>(tableSet, "ItemGroupTable", loadItemGroupTable);
            
            loadTable<SceneInfoTab>(tableSet, "SceneTable", loadSceneTable);
            loadTable<SkillInfoTab>(tableSet, "SkillTable", loadSkillTable);
            loadTable<MissionInfoTab>(tableSet, "MissionTable", loadMissionTable);
            loadTable<StoreInfoTab>(tableSet, "StoreTable", loadStoreTable);
            loadTable<BuffInfoTab>(tableSet, "BuffTable", loadBuffTable);
            loadTable<DcmbInfoTab>(tableSet, "DcmbTable", loadDcmbTable);
            loadTable<EmzcInfoTab>(tableSet, "EmzcTable", loadEmzcTable);
            loadTable<StoryInfoTab>(tableSet, "StoryTable", loadStoryTable);
            loadTable<SpriteStageInfoTab>(tableSet, "SpriteStageTable", loadSpriteStageTable);
            
            loadTable<DevilInfoTab>(tableSet, "DevilTable", loadDevilTable);
            loadTable<ExchangeInfoTab>(tableSet, "ExchangeTable", loadExchangeTable);
            loadTable<EggInfoTab>(tableSet, "EggTable", loadEggTable);
            loadTable<ItemUpTab>(tableSet, "ItemUpTable", loadItemUpTable);
            loadTable<SuitInfoTab>(tableSet, "SuitTable", loadSuitTable);
            loadTable<TitleInfoTab>(tableSet, "TitleTable", loadTitleTable);
            loadTable<WingInfoTab>(tableSet, "WingTable", loadWingTable);
            loadTable<MapChestInfoTab>(tableSet, "MapChestTable", loadMapChestTable);
			loadTable<GuildMissionInfoTab>(tableSet, "GuildMissionTable", loadGuildMissionTable);

            // The asset name and the row type differ here: GuildBossReward fills
            // GuildBossTotalReward.
            loadTable<GuildBossTotalReward>(tableSet, "GuildBossReward", loadGuildBossTotalRewardTable);
            loadTable<GuildBossTopReward>(tableSet, "GuildBossTopReward", loadGuildBossTopRewardTable);
			
			// The GuildScoreReward asset fills the WorldCupGuildRankTab table.
			loadTable<WorldCupGuildRankTab>(tableSet, "GuildScoreReward", loadWorldCupGuildRankTable);

            //普通数据表
            loadTableToList(tableSet, "VipTable", MonoSingleton<LocalMng>.Instance.loadVipInfoTable, false);
            // Like the VipTable call above, this passes doTrim false, so rows with a zero id are
            // still handed to the LocalMng handler, together with their running list index.
            loadTableToList(tableSet, "BuyCountCostTable", MonoSingleton<LocalMng>.Instance.loadBuyCountCostTable, false);
            // getStringReader returns null when an asset is missing. These loaders receive that
            // null as it is, while loadTable and loadTableToList simply skip a missing asset.
            ConfigUtility.loadFilterStrings(getStringReader(tableSet, "FilterStringTable"));
            ConfigUtility.loadRandomEngNames(getStringReader(tableSet, "RandomNameTable"));
            UnitGenerator.Instance.loadDefaultModelsTable(getStringReader(tableSet, "DefaultModelsTable"));
            UnitGenerator.Instance.loadCreateModelsTable(getStringReader(tableSet, "CreateModelsTable"));
            LocalMng.Instance.loadLevelTable(getStringReader(tableSet, "LevelTable"));
            UITownFirstCharge.loadItemViews(getStringReader(tableSet, "FirstChargeTable"));
            UITownSignIn.loadRewardViews(getStringReader(tableSet, "SignInTable"));
            UILoading.loadLoadingTipTable(getStringReader(tableSet, "LoadingTipTable"));
            LocalMng.Instance.loadSpriteLevelTable(getStringReader(tableSet, "SpriteLevelTable"));

            // Must come after every read from tableSet, since each reader is created from text
            // loaded out of the bundle.
            WWWResourceMng.Instance.releaseRes(WWWResourceMng.K_TABLE, true, false);
            
            //设置首次载入版本号
            if (FirstLoadVersion == 0)
            {
                // The version comes from the same resource object fetched at the start of
                // initLoad.
                FirstLoadVersion = tableRes.version;
            }

            d.DebugLog.Log(D.z.Error, string.Format("init tables({0}) complete!", tableRes.version));
        }

        /// <summary>
        /// Loads the named asset as a TextAsset and wraps a copy of its text in a reader. It
        /// returns null, after logging, when the asset is absent or is not text.
        /// </summary>
        StringReader getStringReader(AssetBundle ab, string resName)
        {
            TextAsset asset = ab.Load(resName) as TextAsset;
            if(asset == null)
            {
                d.DebugLog.Log(D.z.Error, string.Format("getStringReader() AssetBundle {0} not has file: {1}", ab.name, resName));
                return null;
            }
            return new StringReader(asset.text);
        }

        /// <summary>
        /// The table is passed as object, so one delegate type serves every row type. Each handler
        /// casts it back to its own Dictionary&lt;int, T&gt;.
        /// </summary>
        delegate void LineProcess(string[] split, int Id, object value);
        /// <summary>
        /// doTrim does not trim anything here; it only decides whether rows whose id parses to 0
        /// are rejected. clearHadExist false keeps the old rows, and because of the duplicate check
        /// the old row wins over a new one with the same id.
        /// </summary>
        void loadTable<T>(AssetBundle ab, string resName, LineProcess lineHandler, bool doTrim = true, bool clearHadExist = true)
        {
            StringReader reader = getStringReader(ab, resName);
            if (reader != null)
            {
                Dictionary<int, T> table = this.getTable<T>();
                if (clearHadExist)
                {
                    table.Clear();
                }
                
                string line;
                // Counts every physical line, including blank and comment lines, so the logged
                // numbers match the 1-based line in the file.
                int lineFlag = 0;
                
                while ((line = reader.ReadLine()) != null)
                {
                    lineFlag++;
                    // A comment line needs '#' as its very first character; a line with leading
                    // spaces before '#' is treated as data.
                    if (!string.IsNullOrEmpty(line) && line[0] != '#')
                    {
                        try
                        {
                            // This is a plain split with no quoting, so no field can contain an
                            // ASCII comma. Too few columns raises IndexOutOfRange in the handler,
                            // which the catch below turns into a skipped row.
                            String[] split = line.Split(',');
                            int id = split[0].Trim().ParseInt();
                            if (doTrim && id == 0)
                            {
                                d.DebugLog.Log(D.z.Error, string.Format("loadTable({0}) has zero head line({1}): {2}", resName, lineFlag, line));
                                continue;
                            }
                            
                            // The first row with a given id is kept; later rows with that id are
                            // logged and dropped.
                            if (table.ContainsKey(id))
                            {
                                d.DebugLog.Log(D.z.Error, string.Format("loadTable({0}) has repeat id({1}) line({2})", resName, id, lineFlag));
                            }
                            else
                            {
                                // The handler receives the full split, with the id still in column
                                // 0. Every handler shown calls table.Add last, so a row that
                                // throws partway is never added.
                                lineHandler(split, id, table);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A bad row is logged and skipped, and loading goes on with the next
                            // line, so one broken row does not stop the table.
                            d.DebugLog.Warn(D.z.Error, string.Format("loadTable({0}) has wrong line({1}):{2}\n whole error info:{3}", resName, lineFlag, line, ex));
                            continue;
                        }
                    }
                }
                
                reader.Close();
            }
        }

        delegate void LineProcessToList(string[] split, int Id, string text, int listIndex);
        /// <summary>
        /// There is no container and no duplicate check; each accepted row goes straight to the
        /// handler along with its raw text. doTrim defaults to false here, so zero ids pass unless
        /// a caller asks otherwise.
        /// </summary>
        void loadTableToList(AssetBundle ab, string resName, LineProcessToList lineHandler, bool doTrim = false)
        {
            StringReader reader = getStringReader(ab, resName);
            if (reader != null)
            {
                string line;
                int lineFlag = 0;
                int listIndex = 0;
                
                while ((line = reader.ReadLine()) != null)
                {
                    lineFlag++;
                    if (!string.IsNullOrEmpty(line) && line[0] != '#')
                    {
                        try
                        {
                            String[] split = line.Split(',');
                            int id = split[0].Trim().ParseInt();
                            if (doTrim && id == 0)
                            {
                                d.DebugLog.Log(D.z.Error, string.Format("loadTableToList({0}) has zero head line({1}): {2}", resName, lineFlag, line));
                                continue;
                            }

                            lineHandler(split, id, line, listIndex);
                            // Increments only after the handler returns. Rows that throw or are
                            // rejected use no index, so the indexes stay contiguous: for rows A, a
                            // bad B and C, A gets 0 and C gets 1.
                            listIndex++;

                        }
                        catch (Exception ex)
                        {
                            d.DebugLog.Warn(D.z.Error, string.Format("loadTableToList({0}) has wrong line({1}):{2}\n whole error info:{3}", resName, lineFlag, line, ex));
                            continue;
                        }
                    }
                }
                
                reader.Close();
            }
        }

        delegate void LineProcessToDict(Dictionary<string, string> dict, int Id, object value);
        /// <summary>
        /// Like loadTable, but each row is handed on as a column-name-to-value dictionary built
        /// from a header line.
        /// </summary>
        void loadTableToDict<T>(AssetBundle ab, string resName, LineProcessToDict lineHandler, bool doTrim = true, bool clearHadExist = true)
        {
            StringReader reader = getStringReader(ab, resName);
            if (reader != null)
            {
                Dictionary<int, T> table = this.getTable<T>();
                if (clearHadExist)
                {
                    table.Clear();
                }
                
                List<string> replaceList = new List<string>();
                Dictionary<string, string> header = new Dictionary<string, string>();
                
                string line;
                int lineFlag = 0;
                
                while ((line = reader.ReadLine()) != null)
                {
                    lineFlag++;
                    // The first physical line is always taken as the header, even when it is blank
                    // or starts with '#'.
                    if (lineFlag == 1)
                    {
                        replaceList.AddRange(line.Split(','));
                    }
                    else if (!string.IsNullOrEmpty(line) && line[0] != '#')
                    {
                        try
                        {
                            String[] split = line.Split(',');
                            int id = split[0].Trim().ParseInt();
                            if (doTrim && id == 0)
                            {
                                d.DebugLog.Log(D.z.Error, string.Format("loadTableToDict({0}) has zero head line({1}): {2}", resName, lineFlag, line));
                                continue;
                            }
                            
                            if (table.ContainsKey(id))
                            {
                                d.DebugLog.Log(D.z.Error, string.Format("loadTableToDict({0}) has repeat id({1}) line({2})", resName, id, lineFlag));
                            }
                            else
                            {
                                // Maps header names to this row's cells. With header "id,name" and
                                // row "5,Foo", this gives id -> "5" and name -> "Foo". A row
                                // shorter than the header throws and is skipped, extra cells are
                                // ignored, and a repeated header name keeps its last column.
                                for (int di = 0, max = replaceList.Count; di < max; di++)
                                {
                                    header[replaceList[di]] = split[di];
                                }
                                // The same header dictionary is reused and overwritten for every
                                // row, so a handler must copy the values it needs instead of
                                // keeping the dictionary.
                                lineHandler(header, id, table);
                            }
                        }
                        catch (Exception ex)
                        {
                            d.DebugLog.Warn(D.z.Error, string.Format("loadTableToDict({0}) has wrong line({1}):{2}\n whole error info:{3}", resName, lineFlag, line, ex));
                            continue;
                        }
                    }
                }
                
                reader.Close();
            }
        }

        /// <summary>
        /// Reads columns 1 to 12. An empty scale cell (7, 9 or 11) gives 1, and an empty height
        /// cell (8, 10 or 12) gives 0.
        /// </summary>
        void loadModelTable(string[] split, int id, object value)
        {
            Dictionary<int, ModelInfoTab> table = value as Dictionary<int, ModelInfoTab>;
            
            ModelInfoTab info = new ModelInfoTab();
            info.id = id;
            info.assetBundleVersion = split[1].Trim().ParseInt();
            info.assetBundlePath = split[2].Trim();
            info.modelName = split[3].Trim();
            info.matName = split[4].Trim();
            info.icon = split[5].Trim();
            // The value is cast to byte before the enum, so in the default unchecked context 257
            // becomes 1.
            info.modelPart = (ModelPart)(byte)split[6].Trim().ParseInt();
            
            // The emptiness test uses the untrimmed cell, so a cell that holds only spaces goes to
            // ParseNum instead of taking the default.
            if (string.IsNullOrEmpty(split[7]))
            {
                info.scale = 1;
            }
            else
            {
                info.scale = split[7].ParseNum();
            }
            
            if (string.IsNullOrEmpty(split[8]))
            {
                info.oriFixHeight = 0;
            }
            else
            {
                info.oriFixHeight = split[8].ParseNum();
            }
            
            if (string.IsNullOrEmpty(split[9]))
            {
                info.uiViewScale = 1;
            }
            else
            {
                info.uiViewScale = split[9].ParseNum();
            }
            
            if (string.IsNullOrEmpty(split[10]))
            {
                info.uiViewFixHeight = 0;
            }
            else
            {
                info.uiViewFixHeight = split[10].ParseNum();
            }
            
            if (string.IsNullOrEmpty(split[11]))
            {
                info.dialogueScale = 1;
            }
            else
            {
                info.dialogueScale = split[11].ParseNum();
            }
            
            if (string.IsNullOrEmpty(split[12]))
            {
                info.dialogueHeight = 0;
            }
            else
            {
                info.dialogueHeight = split[12].ParseNum();
            }
            table.Add(id, info);
        }

        void loadBoneEffectTable(string[] split, int id, object value)
        {
            Dictionary<int, BoneEffectInfoTab> table = value as Dictionary<int, BoneEffectInfoTab>;
            
            BoneEffectInfoTab info = new BoneEffectInfoTab();
            info.id = id;
            info.effectName = split[1].Trim();
            info.boneName = split[2].Trim();
            table.Add(id, info);
        }

        /// <summary>
        /// Columns 9, 13, 16 to 20 and 23 are not read. desc is stored untrimmed.
        /// </summary>
        void loadSceneTable(string[] split, int id, object value)
        {
            Dictionary<int, SceneInfoTab> table = value as Dictionary<int, SceneInfoTab>;
            
            SceneInfoTab info = new SceneInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.icon = split[2].Trim();
            info.iconPos = split[3].Trim().ParseVector();

            info.sectionName = split[4].Trim();
            info.sectionBg = split[5].Trim();
            info.fileName = split[6].Trim();
            info.scriptName = split[7].Trim();
            info.quality = (ItemQuality)(byte)split[8].Trim().ParseInt();
            info.canSweep = split[10].Trim().ParseBool();
            
            if (!string.IsNullOrEmpty(split[11].Trim()))
            {
                // The cell has the form "group:count", so "3:5" gives group 3 and count 5. A value
                // without ':' throws on para[1] and drops the row. An empty cell leaves both
                // fields at their defaults.
                string[] para = split[11].Trim().Split(':');
                info.enterCountGroupID = para[0].ParseInt();
                info.enterCount = para[1].ParseInt();
            }
            
            info.canReset = split[12].Trim().ParseBool();
            info.costFatigue = split[14].Trim().ParseInt();
            info.needLevel = split[15].Trim().ParseInt();

            info.viewItemGroupID = split[21].Trim().ParseInt();
            info.desc = split[22];
            info.sceneTargetDesc = split[24].Trim();
            
            if (!string.IsNullOrEmpty(split[25].Trim()))
            {
                info.sceneScore = CommonFlagData.parseItemArray(split[25].Trim());
            }
            else
            {
                // Without column 25, the scene gets two TIMER entries, 180 and then 120.
                info.sceneScore = new CommonFlagData[2] { new CommonFlagData(CommonFlag.TIMER, 180), new CommonFlagData(CommonFlag.TIMER, 120) };
            }

            // Unlike the other columns, this one is not trimmed before parsing.
            info.scenePower = split[26].ParseInt();
            
            table.Add(id, info);
        }

        /// <summary>
        /// Column 3 is not read. attrScript and desc keep their surrounding whitespace.
        /// </summary>
        void loadSkillTable(string[] split, int id, object value)
        {
            Dictionary<int, SkillInfoTab> table = value as Dictionary<int, SkillInfoTab>;
            
            SkillInfoTab info = new SkillInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.icon = split[2].Trim();

            info.learnLevel = split[4].Trim().ParseInt();
            info.learnCost = CommonFlagData.parseItem(split[5].Trim());
            info.power = split[6].Trim().ParseInt();

            info.attrScript = split[7];
            info.desc = split[8];
            info.useCount = split[9].Trim().ParseInt();
            
            table.Add(id, info);
        }

        /// <summary>
        /// Columns 8, 9, 13 and 14 are not read. modelIDs is a ';'-separated id list.
        /// </summary>
        void loadItemTable(string[] split, int id, object value)
        {
            Dictionary<int, ItemInfoTab> table = value as Dictionary<int, ItemInfoTab>;
            
            ItemInfoTab info = new ItemInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.icon = split[2].Trim();
            info.quality = (ItemQuality)(byte)split[3].Trim().ParseInt();
            info.sellPrice = split[4].Trim().ParseInt();
            info.canBagUse = split[5].Trim().ParseBool();
            info.needLevel = split[6].Trim().ParseInt();
            info.level = split[7].Trim().ParseInt();
            info.modelIDs = split[10].Trim().ParseIDs(';');
            // Ordinary commas in this cell would have been split into extra columns, so only after
            // the split can they be restored.
            info.scriptSource = split[11].Trim().Replace("，", ","); //策划要求是 id,数量 旁边不要加空格 所以打包时替换中文逗号
            info.desc = split[12];
            info.quickObtain = split[15].Trim();
            
            table.Add(id, info);
        }

        void loadItemGroupTable(string[] split, int id, object value)
        {
            Dictionary<int, ItemGroupInfoTab> table = value as Dictionary<int, ItemGroupInfoTab>;
             
            ItemGroupInfoTab info = new ItemGroupInfoTab();
            info.id = id;
            // The whole group is a single item list in column 1.
            info.flagDatas = CommonFlagData.parseItemArray(split[1].Trim());
            
            table.Add(id, info);
        }

        void loadMissionTable(string[] split, int id, object value)
        {
            Dictionary<int, MissionInfoTab> table = value as Dictionary<int, MissionInfoTab>;
            
            MissionInfoTab info = new MissionInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.icon = split[2].Trim();
            // Unlike the quality columns, this value is cast to the enum without going through
            // byte.
            info.type = (MissionType)split[3].Trim().ParseInt();
            info.needLevel = split[4].Trim().ParseInt();

            info.rewards = CommonFlagData.parseItemArray(split[5].Trim());

            info.needComplete = split[6].Trim().ParseInt();
            // Same full-width comma restore as the item script column, for the same splitting
            // reason.
            info.guideScript = split[7].Trim().Replace("，", ",");
            
            if (!string.IsNullOrEmpty(split[8]))
            {
                // The cell has the form "start;end", with each part read by TimeSpan.Parse, for
                // example "08:00;10:30". A missing second part or a bad time format throws and
                // drops the row. An empty cell leaves openTimeClient unassigned.
                string[] cell = split[8].Split(';');
                info.openTimeClient = new TimeSpanTwo();
                info.openTimeClient.ts1 = TimeSpan.Parse(cell[0]);
                info.openTimeClient.ts2 = TimeSpan.Parse(cell[1]);
            }
            info.desc = split[9];
             

            table.Add(id, info);
        }

        /// <summary>
        /// Column 5 is not read, and the text columns 8 to 11 are stored untrimmed.
        /// </summary>
        void loadStoreTable(string[] split, int id, object value)
        {
            Dictionary<int, StoreInfoTab> table = value as Dictionary<int, StoreInfoTab>;

            StoreInfoTab info = new StoreInfoTab();
            info.id = id;
            info.itemID = split[1].Trim().ParseInt();
            info.storeType = (StoreType)split[2].Trim().ParseInt();
            info.buyCount = split[3].Trim().ParseInt();

            info.singlePrice = CommonFlagData.parseItem(split[4].Trim());

            info.needVip = split[6].Trim().ParseInt();
            info.equipQuality = (ItemQuality)(byte)split[7].Trim().ParseInt();
            info.simpleName = split[8];
            info.simpleDesc = split[9];
            info.rebateDesc = split[10];
            info.param = split[11];

            table.Add(id, info);
        }

        void loadBuffTable(string[] split, int id, object value)
        {
            Dictionary<int, BuffInfoTab> table = value as Dictionary<int, BuffInfoTab>;
            
            BuffInfoTab info = new BuffInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.icon = split[2].Trim();
            info.frame = split[3].Trim();
            info.group = split[4].Trim().ParseInt();
            info.value = split[5].Trim().ParseInt();
            info.duration = split[6].Trim().ParseNum();
            // Any duration up to 0.000001, including 0 and negatives, is stored as -1. For
            // example, "0" gives -1 and "2.5" stays 2.5.
            if (info.duration <= 0.000001f)
            {
                info.duration = -1f;
            }
            info.desc = split[7];
            
            table.Add(id, info);
        }

		/// <summary>
		/// tip and condition keep their surrounding whitespace.
		/// </summary>
		void loadDcmbTable(string[] split, int id, object value){
			Dictionary<int, DcmbInfoTab> table = value as Dictionary<int, DcmbInfoTab>;

			DcmbInfoTab info = new DcmbInfoTab();
			info.id = id;
			info.name = split[1].Trim();
			info.image = split[2].Trim();
			info.mapID = split [3].Trim().ParseInt ();
			info.secondLimit = split [4].Trim().ParseInt ();
			info.tip = split [5];
			info.condition = split [6];

			table.Add(id, info);
		}

        /// <summary>
        /// Reads columns 1 to 4 and nothing else.
        /// </summary>
        void loadEmzcTable(string[] split, int id, object value)
        {
            Dictionary<int, EmzcInfoTab> table = value as Dictionary<int, EmzcInfoTab>;

            EmzcInfoTab info = new EmzcInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.image = split[2].Trim();
            info.mapID = split[3].Trim().ParseInt();
            info.waves = split[4].Trim().ParseInt();

            table.Add(id, info);
        }
        
        void loadStoryTable(string[] split, int id, object value)
        {
            Dictionary<int, StoryInfoTab> table = value as Dictionary<int, StoryInfoTab>;
            
            StoryInfoTab info = new StoryInfoTab();
            info.id = id;
            
            // Column 1 holds ';'-separated "title:logo:content" entries, so "A:L1:Hi;B:L2:Bye"
            // gives titles A and B. An entry with fewer than three parts throws and drops the
            // whole row. Text after a third ':' is lost, so "T:L:a:b" stores the content "a".
            string[] cell = split[1].Split(';');
            foreach (string c in cell)
            {
                string[] values = c.Split(':');
                info.titles.Add(values[0]);
                info.logos.Add(values[1]);
                info.contents.Add(values[2]);
            }
            
            table.Add(id, info);
        }

        /// <summary>
        /// Reads columns 1 to 6, with the buy cost parsed as a single item.
        /// </summary>
        void loadSpriteStageTable(string[] split, int id, object value)
        {
            Dictionary<int, SpriteStageInfoTab> table = value as Dictionary<int, SpriteStageInfoTab>;

            SpriteStageInfoTab info = new SpriteStageInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.image = split[2].Trim();
            info.modelID = split[3].Trim().ParseInt();
            info.buyCost = CommonFlagData.parseItem(split[4].Trim());
            info.skillID = split[5].Trim().ParseInt();
            info.quality = (ItemQuality)(byte)split[6].Trim().ParseInt();

            table.Add(id, info);
        }

        /// <summary>
        /// Columns 7 to 11 are not read. skillIDs is a ';'-separated list.
        /// </summary>
        void loadDevilTable(string[] split, int id, object value)
        {
            Dictionary<int, DevilInfoTab> table = value as Dictionary<int, DevilInfoTab>;

            DevilInfoTab info = new DevilInfoTab();
            info.id = id;
            info.name = split[1].Trim();
            info.image = split[2].Trim();
            info.modelID = split[3].Trim().ParseInt();
            info.startStar = split[4].Trim().ParseInt();
            info.endStar = split[5].Trim().ParseInt();
            info.skillIDs = split[6].Trim().ParseIDs(';');

            info.selfAttrs = CommonFlagData.parseItemArray(split[12].Trim());
            info.roleAttrs = CommonFlagData.parseItemArray(split[13].Trim());



            table.Add(id, info);
        }

        /// <summary>
        /// name and costs are used untrimmed. Only sucRate is trimmed.
        /// </summary>
        void loadExchangeTable(string[] split, int id, object value)
        {
            Dictionary<int, ExchangeInfoTab> table = value as Dictionary<int, ExchangeInfoTab>;

            ExchangeInfoTab info = new ExchangeInfoTab();
            info.id = id;
            info.name = split[1];
            info.costs = CommonFlagData.parseItemArray(split[2]);
            info.sucRate = split[3].Trim().ParseInt();
            
            table.Add(id, info);
        }

        /// <summary>
        /// The only field is the item list in column 1, which is not trimmed.
        /// </summary>
        void loadEggTable(string[] split, int id, object value)
        {
            Dictionary<int, EggInfoTab> table = value as Dictionary<int, EggInfoTab>;

            EggInfoTab info = new EggInfoTab();
            info.id = id;
            info.eggs = CommonFlagData.parseItemArray(split[1]);

            table.Add(id, info);
        }

        void loadItemUpTable(string[] split, int id, object value)
        {
            Dictionary<int, ItemUpTab> table = value as Dictionary<int, ItemUpTab>;
            
            ItemUpTab info = new ItemUpTab();
            // The row id is stored as the level, so ids in this table are levels.
            info.level = id; 
            info.costs = CommonFlagData.parseItemArray(split[1]);
            info.needVocLv = split[2].Trim().ParseInt();

            table.Add(id, info);
        }

        /// <summary>
        /// attrUps goes through CommonThreeFlag, while equips is a ';'-separated id list.
        /// </summary>
        void loadSuitTable(string[] split, int id, object value)
        {
            Dictionary<int, SuitInfoTab> table = value as Dictionary<int, SuitInfoTab>;

            SuitInfoTab info = new SuitInfoTab();
            info.id = id;
            info.equips = split[1].Trim().ParseIDs(';'); 
            info.attrUps = CommonThreeFlag.parseItemArray(split[2].Trim());
            info.name = split[3];
            info.itemQuality = (ItemQuality)(byte)split[4].Trim().ParseInt();
            
            table.Add(id, info);
        }

        /// <summary>
        /// Column 3 is not read, and name, gainCond and icon are stored untrimmed.
        /// </summary>
        void loadTitleTable(string[] split, int id, object value)
        {
            Dictionary<int, TitleInfoTab> table = value as Dictionary<int, TitleInfoTab>;

            TitleInfoTab info = new TitleInfoTab();
            info.id = id;
            info.attrUps = CommonFlagData.parseItemArray(split[2].Trim());
            info.name = split[1];
            info.gainCond = split[4];
            info.icon = split[5];

            table.Add(id, info);
        }

        /// <summary>
        /// buyCosts uses CommonThreeFlag, while attrUPs uses CommonFlagData. Column 7 (icon) is
        /// read before column 6 (quality).
        /// </summary>
        void loadWingTable(string[] split, int id, object value)
        {
            Dictionary<int, WingInfoTab> table = value as Dictionary<int, WingInfoTab>;

            WingInfoTab info = new WingInfoTab();
            info.id = id;
            info.name = split[1];
            info.boneID = split[2].Trim().ParseInt();
            info.needVipLv = split[3].Trim().ParseInt();
            info.attrUPs = CommonFlagData.parseItemArray(split[4].Trim());
            info.buyCosts = CommonThreeFlag.parseItemArray(split[5].Trim());
            info.icon = split[7].Trim();
            info.iq = (ItemQuality)(byte)split[6].Trim().ParseInt();

            table.Add(id, info);
        }

        /// <summary>
        /// Column 1 is not read, and the two numeric columns are parsed without trimming.
        /// </summary>
        void loadMapChestTable(string[] split, int id, object value)
        {
            Dictionary<int, MapChestInfoTab> table = value as Dictionary<int, MapChestInfoTab>;

            MapChestInfoTab info = new MapChestInfoTab();
            info.id = id;
            info.needStar = split[2].ParseInt();
            info.itemGroupID = split[3].ParseInt();
            table.Add(id, info);
        }

		/// <summary>
		/// Columns 3 and 4 choose which branch GuildMissionInfoTab's properties take: a positive
		/// storeID wins, then a positive mapID.
		/// </summary>
		void loadGuildMissionTable(string[] split, int id, object value)
		{
            Dictionary<int, GuildMissionInfoTab> table = value as Dictionary<int, GuildMissionInfoTab>;
			GuildMissionInfoTab info = new GuildMissionInfoTab ();
			info.id = id;
			info.name = split [1].Trim ();
			info.icon = split [2].Trim ();
			info.storeID = split [3].Trim ().ParseInt ();
			info.mapID = split [4].Trim ().ParseInt ();
			info.desc = split [5];
			table.Add (id, info);
		}

        /// <summary>
        /// Columns 1 and 2 give personNum and rewardPercent.
        /// </summary>
        void loadGuildBossTotalRewardTable(string[] split, int id, object value)
		{
            Dictionary<int, GuildBossTotalReward> table = value as Dictionary<int, GuildBossTotalReward>;
			GuildBossTotalReward info = new GuildBossTotalReward();
			info.id = id;
			info.personNum = split[1].Trim ().ParseInt ();
			info.rewardPercent = split[2].Trim().ParseInt ();
			table.Add (id, info);
		}

		/// <summary>
		/// Only baseReward is stored. The rank is the id itself, and the gold reward object is
		/// built the first time it is read.
		/// </summary>
		void loadGuildBossTopRewardTable(string[] split, int id, object value)
		{
            Dictionary<int, GuildBossTopReward> table = value as Dictionary<int, GuildBossTopReward>;
			GuildBossTopReward info = new GuildBossTopReward();
			info.id = id;
			info.baseReward = split [1].Trim ().ParseInt ();
			table.Add (id, info);
		}

		/// <summary>
		/// Only column 1 is read, as an integer reward.
		/// </summary>
		void loadWorldCupGuildRankTable(string[] split, int id, object value)
		{
            Dictionary<int, WorldCupGuildRankTab> table = value as Dictionary<int, WorldCupGuildRankTab>;
            WorldCupGuildRankTab info = new WorldCupGuildRankTab();
			info.id = id;
			info.reward = split [1].Trim ().ParseInt ();
			table.Add (id, info);
		}
    }
}
