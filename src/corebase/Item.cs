/*
 * Models a game item as two halves: an immutable definition read from JSON (ItemStaticModel) and a
 * mutable save record (ItemDynamicModel), with most Item properties reading straight through to
 * one or the other. An Item must go through Init before any property is read. Init stores both
 * models, parses the template's type and category strings into ItemType and ItemCategory values,
 * and builds stat modifiers from the save record's paired stat-name and stat-value arrays. Refresh
 * rebuilds those modifiers after the record's arrays change. The definition's array properties
 * return fresh copies, so callers cannot alter the shared template.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenject;
using Newtonsoft.Json;
using Zaltanix.RPG.Stats;
using Zaltanix.Lang;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.corebase
{
    /// <summary>
    /// Wraps one item instance; every delegating property assumes Init has set Template and Data,
    /// and reading one before that throws NullReferenceException.
    /// </summary>
    public class Item : IModel
    {
        /// <summary>
        /// Created in Init and refilled by CreateAndSetModifiers, so it stays null for an Item
        /// built with the parameterless constructor until Init runs.
        /// </summary>
        protected List<StatModifier> modifiers;

        /// <summary>
        /// Static info about this item. Coming from ItemStaticModel
        /// </summary>
        public ItemStaticModel Template { get; protected set; }

        /// <summary>
        /// Save info about this instance of the item. Coming from ItemDynamicModel
        /// </summary>
        public ItemDynamicModel Data { get; protected set; }

        /// <summary>
        /// Writes go into the save record, so changing Id changes the id stored in Data for whoever
        /// else holds that record.
        /// </summary>
        public string Id { get { return Data.id; } set { Data.id = value; } }

        public string TemplateId { get { return Template.id; } }

        /// <summary>
        /// The stored level is zero-based and the getter adds one: Data.level 0 reads as Level 1,
        /// and after one LevelUp it reads as 2. The private setter writes the raw value with no
        /// offset.
        /// </summary>
        public int Level { get { return Data.level + 1; } private set { Data.level = value; } }

        /// <summary>
        /// Reads and writes Data.quantity directly; callers such as ItemSystem change stack counts
        /// through this property.
        /// </summary>
        public int Quantity { get { return Data.quantity; } set { Data.quantity = value; } }

        /// <summary>
        /// Set only in Init, from the template's type string.
        /// </summary>
        public ItemType Type { get; protected set; }

        public bool IsStackable { get { return Template.is_stackable; } }

        public int StackSize { get { return Template.stack_size; } }

        public ItemCategory[] Categories { get; protected set; }

        public string DescriptionKey { get { return Template.definition_key; } }

        /// <summary>
        /// Returns the save record's own array rather than a copy, unlike the template-backed
        /// arrays below.
        /// </summary>
        public string[] StatsModified { get { return Data.stats_modified; } }

        public string[] StatsModifiedValues { get { return Data.stats_modified_values; } }

        /// <summary>
        /// Each read of this and the following template-backed arrays allocates a new clone, so
        /// hoist them out of loops.
        /// </summary>
        public string[] StatsStaticModified { get { return Template.StatsModified; } }

        public string[] StatsStaticModifiedValues { get { return Template.StatsModifiedValues; } }

        public string[] CraftingMaterials { get { return Template.CraftingMaterials; } }
        public int[] CraftingAmount { get { return Template.CraftingAmount; } }
        public string[] CraftingStats { get { return Template.CraftingStats; } }
        public int[] CraftingStatsAmount { get { return Template.CraftingStatsAmount; } }

        /// <summary>
        /// Exposes the live list, which CreateAndSetModifiers clears and refills on each Refresh.
        /// </summary>
        public IEnumerable<StatModifier> Modifiers { get { return modifiers; } }

        public string GetCraftingCurrency()
        {
            return Template.crafting_currency;
        }

        public int GetCraftingCost()
        {
            return Template.crafting_cost;
        }

        /// <summary>
        /// Zenject constructs through this overload and leaves every field null;
        /// ItemSystem.CreateNewItem calls Init right after resolving.
        /// </summary>
        [Inject]
        public Item()
        {
        }

        public Item(ItemStaticModel template, ItemDynamicModel data)
        {
            Init(template, data);
        }

        /// <summary>
        /// Order matters: the modifier list must exist and Data must be set before
        /// CreateAndSetModifiers reads StatsModified. Calling Init again replaces the models and
        /// rebuilds everything.
        /// </summary>
        public virtual void Init(ItemStaticModel template, ItemDynamicModel data)
        {
            modifiers = new List<StatModifier>();
            Template = template;
            Data = data;

            Type = EnumBaseType.Parse<ItemType>(template.type);
            Categories = EnumBaseType.Parse<ItemCategory>(template.Categories);

            CreateAndSetModifiers();
        }

        /// <summary>
        /// Pairs stat names and values by index, skipping empty names and names that parse to
        /// StatType.NONE. For names {a, "", b}, only indices 0 and 2 are considered. The values
        /// array must be at least as long as the names array, and neither may be null, since Length
        /// and indexing are used unguarded.
        /// </summary>
        protected virtual void CreateAndSetModifiers()
        {
            StatModifierFactory factory = new StatModifierFactory();

            // Clearing first keeps Refresh from appending a second copy of every modifier.
            modifiers.Clear();

            string[] statsModified = StatsModified;
            string[] statsModifiedValues = StatsModifiedValues;

            for (int i = 0; i < statsModified.Length; i++)
            {
                if (!String.IsNullOrEmpty(statsModified[i]))
                {
                    StatType type = EnumBaseType.Parse<StatType>(this.StatsModified[i]);
                    if (type != StatType.NONE)
                    {
                        // Each surviving pair becomes one modifier tagged EStatValueType.Equipped.
                        StatModifier modifier = factory.Parse(statsModifiedValues[i], type, false, false, EStatValueType.Equipped);
                        modifiers.Add(modifier);
                    }
                }
            }
        }

        /// <summary>
        /// Only the raw stored level changes; modifiers are not rebuilt here.
        /// </summary>
        public virtual void LevelUp()
        {
            Data.level++;
        }

        /// <summary>
        /// Call after the save record's stat arrays are replaced so Modifiers matches them.
        /// </summary>
        public virtual void Refresh()
        {
            CreateAndSetModifiers();
        }
    }
    /// <summary>
    /// Categorias do item
    /// </summary>
    public class ItemCategory : EnumBaseType
    {
        #region Base

        /// <summary>
        /// Returned by GetDefaultValue, so it serves as the category fallback.
        /// </summary>
        public static readonly ItemCategory NONE = new ItemCategory("NONE");

        public static readonly ItemCategory WEAPON = new ItemCategory("WEAPON");
        public static readonly ItemCategory SHIELD = new ItemCategory("SHIELD");
        public static readonly ItemCategory HEAD = new ItemCategory("HEAD");
        public static readonly ItemCategory CHEST = new ItemCategory("CHEST");
        public static readonly ItemCategory FEET = new ItemCategory("FEET");
        public static readonly ItemCategory ONE_HAND = new ItemCategory("ONE_HAND");
        public static readonly ItemCategory EQUIPPABLE = new ItemCategory("EQUIPPABLE");
        public static readonly ItemCategory CONSUMABLE = new ItemCategory("CONSUMABLE");
        public static readonly ItemCategory CRAFTING = new ItemCategory("CRAFTING");
        public static readonly ItemCategory FRAGMENTS = new ItemCategory("FRAGMENTS");

        /** Varia demais por projeto*/
        public static readonly ItemCategory ALL = new ItemCategory("ALL");

        /// <summary>
        /// The constructor is public, so categories beyond the static instances can be created by
        /// name.
        /// </summary>
        public ItemCategory(string name) : base(name)
        {
        }

        #region Implementation of EnumBaseType

        /** Default value: NONE*/
        public override EnumBaseType GetDefaultValue()
        {
            return NONE;
        }

        #endregion

        #endregion
    }
    /// <summary>
    /// Save info about the mutable item (Saves on the server)
    /// </summary>
    public class ItemDynamicModel
    {
        /** unique id*/
        public string id;
        /// <summary>
        /// The item's static definition.
        /// </summary>
        public string templateId;
        /// <summary>
        /// Item's level.
        /// </summary>
        public int level;
        /// <summary>
        /// How many items. This is a stack count.
        /// </summary>
        public int quantity;
        /// <summary>
        /// Final stats modified by this item
        /// </summary>
        public string[] stats_modified;
        /// <summary>
        /// Stats values from final values (base + Level)
        /// </summary>
        public string[] stats_modified_values;

        public string inventory;
    }

    /// <summary>
    /// Item Static Model (Baseado no server)
    /// </summary>
    public class ItemStaticModel
    {
        /// <summary>
        /// Fields are filled from JSON through JsonProperty; the private arrays are reachable only
        /// through the cloning getters below.
        /// </summary>
        [JsonProperty] public readonly string id;
        [JsonProperty] public readonly string type;
        [JsonProperty] public readonly bool is_stackable;
        [JsonProperty] public readonly int stack_size;
        [JsonProperty] private string[] categories;
        [JsonProperty] public readonly string definition_key;
        [JsonProperty] private string[] stats_modified;
        [JsonProperty] private string[] stats_modified_values;
        [JsonProperty] private string[] crafting_materials;
        [JsonProperty] private int[] crafting_amount;
        [JsonProperty] private string[] crafting_stats;
        [JsonProperty] private int[] crafting_stats_amount;
        [JsonProperty] public readonly string crafting_currency;
        [JsonProperty] public readonly int crafting_cost;

        [JsonProperty] private string[] find_in_levels;
        [JsonProperty] private int[] sell_price;

        /// <summary>
        /// This getter and the following array getters, except FindInLevels, call Clone without a
        /// null check, so each array must be present in the template JSON.
        /// </summary>
        [JsonIgnore]
        public string[] Categories
        {
            get { return (string[])categories.Clone(); }
        }

        [JsonIgnore]
        public string[] StatsModified
        {
            get { return (string[])stats_modified.Clone(); }
        }

        [JsonIgnore]
        public string[] StatsModifiedValues
        {
            get { return (string[])stats_modified_values.Clone(); }
        }

        [JsonIgnore]
        public string[] CraftingMaterials
        {
            get { return (string[])crafting_materials.Clone(); }
        }

        [JsonIgnore]
        public int[] CraftingAmount
        {
            get { return (int[])crafting_amount.Clone(); }
        }

        [JsonIgnore]
        public string[] CraftingStats
        {
            get { return (string[])crafting_stats.Clone(); }
        }

        [JsonIgnore]
        public int[] CraftingStatsAmount
        {
            get { return (int[])crafting_stats_amount.Clone(); }
        }

        [JsonIgnore]
        public string[] FindInLevels
        {
            get
            {
                // A template without find_in_levels yields an empty array instead of throwing, and
                // the empty array is cached in the field.
                if(find_in_levels == null)
                {
                    find_in_levels = new string[0];
                }
                return (string[])find_in_levels.Clone(); 
            }
        }

        [JsonIgnore]
        public int SellPrice
        {
            get
            {
                // Only the first price counts, and an empty array gives 0; sell_price itself must
                // not be null.
                if(sell_price.Length > 0)
                {
                    return sell_price[0];
                }

                return 0;
            }
        }
    }

    /// <summary>
    /// Item kinds, parsed in Item.Init from the template's type string.
    /// </summary>
    public class ItemType : EnumBaseType
    {
        #region Base

        /// <summary>
        /// Returned by GetDefaultValue as the fallback item type.
        /// </summary>
        public static readonly ItemType NONE = new ItemType("NONE");

        /** Item. */
        public static readonly ItemType ITEM = new ItemType("ITEM");

        /** Carftável */
        public static readonly ItemType CRAFTING = new ItemType("CRAFTING");

        /** Para lidar com pets */
        public static readonly ItemType PETFRAGMENT = new ItemType("PETFRAGMENT");

        /** Para abrir a fenda */
        public static readonly ItemType SLOTITEM = new ItemType("SLOTITEM");

        /** Unlockable item bag. */
        public static readonly ItemType CHEST = new ItemType("CHEST");

        public ItemType(string name) : base(name)
        {

        }

        #region Implementation of EnumBaseType

        /** Default value: NONE*/
        public override EnumBaseType GetDefaultValue()
        {
            return NONE;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Pairs an id with a float curve read from JSON; Curve hands out a copy each time and throws
    /// if the curve was absent.
    /// </summary>
    public class LevelingStaticModel
    {
        [JsonProperty] public readonly string id;
        [JsonProperty] protected float[] curve;

        public float[] Curve
        {
            get { return (float[])curve.Clone(); }
        }
    }
}
