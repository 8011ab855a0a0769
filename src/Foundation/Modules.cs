/*
 * Reads and writes three module attribute bodies as sequences of unsigned shorts held in a
 * PrimitiveBag. Each class has a default constructor that only sets Name, and a loading
 * constructor that copies a GenericAttributeInfo's raw Data into a bag sized to that data and
 * reads fields in a fixed order. Each Output override calls base.Output, then writes an int body
 * length and the body. The body is written in the same order the loading constructor reads it, so
 * a loaded attribute writes back in the same layout. Data that ends early stops decoding with a
 * console message instead of an exception.
 */
using System;
using System.Collections.Generic;
using RENSAREN.IO.DataBag;

namespace RENSAREN.VALMELOR.LookingGlass.Foundation;

/// <summary>
/// Holds the module name, flags and version indexes plus five variable-length sections, each stored
/// on the wire as a 2-byte count followed by its entries.
/// </summary>
public class ModuleAttributeInfo : AttributeInfo
{
    public ushort ModuleNameIndex { get; set; }

    public ushort ModuleFlags { get; set; }

    public ushort ModuleVersionIndex { get; set; }

    // The Requires entries.
    public List<ModuleRequiresEntry> Requires { get; set; }

    // The Exports entries.
    public List<ModuleExportsEntry> Exports { get; set; }

    // The Opens entries.
    public List<ModuleOpensEntry> Opens { get; set; }

    // The Uses entries.
    public List<ushort> UsesIndexes { get; set; }

    // The Provides entries.
    public List<ModuleProvidesEntry> Provides { get; set; }

    // default constructor
    public ModuleAttributeInfo()
    {
        // The lists start empty so Output can write zero counts for an attribute built from
        // scratch.
        Name = "Module";
        Requires = [];
        Exports = [];
        Opens = [];
        UsesIndexes = [];
        Provides = [];
    }

    // constructor loads data based on a GenericAttributeInfo
    public ModuleAttributeInfo(GenericAttributeInfo gai)
    {
        // The bag holds exactly the attribute data; Flip comes after Put so the reads start at the
        // first copied byte.
        var pb = new PrimitiveBag(gai.Data.Length);

        Name = "Module";
        NameIndex = gai.NameIndex;
        Requires = [];
        Exports = [];
        Opens = [];
        UsesIndexes = [];
        Provides = [];

        pb.Put(gai.Data);
        pb.Flip();

        // If the data runs out, the BagUnderflowException is caught here: values already read are
        // kept, later fields stay zero and later lists stay empty, and the object is still built.
        try
        {

            ModuleNameIndex = pb.GetUnsignedShort();
            ModuleFlags = pb.GetUnsignedShort();
            ModuleVersionIndex = pb.GetUnsignedShort();

            // Each section opens with its own count; for example rc = 2 means six more shorts
            // follow, three per Requires entry.
            var rc = pb.GetUnsignedShort();

            for (var i = 0; i < rc; i++)
                Requires.Add(new ModuleRequiresEntry
                {
                    RequiresIndex = pb.GetUnsignedShort(),
                    RequiresFlags = pb.GetUnsignedShort(),
                    RequiresVersionIndex = pb.GetUnsignedShort()
                });

            var ec = pb.GetUnsignedShort();

            for (var i = 0; i < ec; i++)
            {
                var me = new ModuleExportsEntry
                {
                    ExportsIndex = pb.GetUnsignedShort(),
                    ExportsFlags = pb.GetUnsignedShort()
                };
                // Exports entries carry a nested count of target indexes; etc = 0 gives an empty
                // array, which Output writes back as a zero count.
                var etc = pb.GetUnsignedShort();
                me.ExportsToIndexes = new ushort[etc];
                for (var j = 0; j < etc; j++)
                    me.ExportsToIndexes[j] = pb.GetUnsignedShort();
                Exports.Add(me);
            }

            var oc = pb.GetUnsignedShort();

            for (var i = 0; i < oc; i++)
            {
                var mo = new ModuleOpensEntry
                {
                    OpensIndex = pb.GetUnsignedShort(),
                    OpensFlags = pb.GetUnsignedShort()
                };
                // Same nested count-then-indexes shape as Exports.
                var otc = pb.GetUnsignedShort();
                mo.OpensToIndexes = new ushort[otc];
                for (var j = 0; j < otc; j++)
                    mo.OpensToIndexes[j] = pb.GetUnsignedShort();
                Opens.Add(mo);
            }

            var uc = pb.GetUnsignedShort();

            for (var i = 0; i < uc; i++)
                UsesIndexes.Add(pb.GetUnsignedShort());

            var prc = pb.GetUnsignedShort();

            for (var i = 0; i < prc; i++)
            {
                var mp = new ModuleProvidesEntry
                {
                    ProvidesIndex = pb.GetUnsignedShort()
                };
                // A Provides entry has no flags, only the provided index followed by a counted
                // list of implementation indexes.
                var wic = pb.GetUnsignedShort();
                mp.ProvidesWithIndexes = new ushort[wic];
                for (var j = 0; j < wic; j++)
                    mp.ProvidesWithIndexes[j] = pb.GetUnsignedShort();
                Provides.Add(mp);
            }
        }
        catch (BagUnderflowException)
        {
            Console.WriteLine("Could not determine Module attribute information.");
        }
    }

    // a method to generate the AttributeInfo Data field
    public override void Output(PrimitiveBag pb)
    {
        // The body goes into a separate bag first because its byte length must be written before
        // it, and that length is only known after every field is written.
        var tb = new PrimitiveBag();

        tb.PutUnsignedShort(ModuleNameIndex);
        tb.PutUnsignedShort(ModuleFlags);
        tb.PutUnsignedShort(ModuleVersionIndex);

        // The counts and entries follow the constructor's read order; changing the order here
        // breaks reading the output back.
        tb.PutUnsignedShort((ushort)Requires.Count);
        foreach (var mr in Requires)
        {
            tb.PutUnsignedShort(mr.RequiresIndex);
            tb.PutUnsignedShort(mr.RequiresFlags);
            tb.PutUnsignedShort(mr.RequiresVersionIndex);
        }

        tb.PutUnsignedShort((ushort)Exports.Count);
        foreach (var me in Exports)
        {
            tb.PutUnsignedShort(me.ExportsIndex);
            tb.PutUnsignedShort(me.ExportsFlags);
            tb.PutUnsignedShort((ushort)me.ExportsToIndexes.Length);
            foreach (var ush in me.ExportsToIndexes)
                tb.PutUnsignedShort(ush);
        }

        tb.PutUnsignedShort((ushort)Opens.Count);
        foreach (var mo in Opens)
        {
            tb.PutUnsignedShort(mo.OpensIndex);
            tb.PutUnsignedShort(mo.OpensFlags);
            tb.PutUnsignedShort((ushort)mo.OpensToIndexes.Length);
            foreach (var ush in mo.OpensToIndexes)
                tb.PutUnsignedShort(ush);
        }

        tb.PutUnsignedShort((ushort)UsesIndexes.Count);
        foreach (var ush in UsesIndexes)
            tb.PutUnsignedShort(ush);

        tb.PutUnsignedShort((ushort)Provides.Count);
        foreach (var mp in Provides)
        {
            tb.PutUnsignedShort(mp.ProvidesIndex);
            tb.PutUnsignedShort((ushort)mp.ProvidesWithIndexes.Length);
            foreach (var ush in mp.ProvidesWithIndexes)
                tb.PutUnsignedShort(ush);
        }

        // The header from base.Output comes first, then the length, then the body bytes.
        base.Output(pb);
        pb.PutInt(tb.Length);
        pb.Put(tb.Bytes);
    }
}

public class ModulePackagesAttributeInfo : AttributeInfo
{
    /// <summary>
    /// Kept equal to packageIndexTable.Length by the constructor and AddPackageIndex; Output uses
    /// it as both the count and the loop bound.
    /// </summary>
    private int numberOfPackages;
    private ushort[] packageIndexTable = [];

    // default constructor
    public ModulePackagesAttributeInfo()
    {
        Name = "ModulePackages";
    }

    // constructor loads data based on a GenericAttributeInfo
    public ModulePackagesAttributeInfo(GenericAttributeInfo gai)
    {
        var pb = new PrimitiveBag(gai.Data.Length);
        pb.Put(gai.Data);
        pb.Flip();

        Name = "ModulePackages";
        NameIndex = gai.NameIndex;

        try
        {
            numberOfPackages = pb.GetUnsignedShort();
            // The array is sized before the loop, so if the data runs out, the unread slots stay
            // zero and still count toward numberOfPackages.
            packageIndexTable = new ushort[numberOfPackages];
            for (var i = 0; i < numberOfPackages; i++) packageIndexTable[i] = pb.GetUnsignedShort();
        }
        catch (BagUnderflowException)
        {
            Console.WriteLine("Could not determine ModulePackages attribute information.");
        }
    }

    public void AddPackageIndex(ushort index)
    {
        // Grows by copying into a new array one slot larger; for example, [5, 9] plus 12 becomes
        // [5, 9, 12] with numberOfPackages 3.
        var pit = new ushort[numberOfPackages + 1];
        if (numberOfPackages > 0) Array.Copy(packageIndexTable, 0, pit, 0, numberOfPackages);
        pit[numberOfPackages] = index;
        numberOfPackages = pit.Length;
        packageIndexTable = pit;
    }

    /// <summary>
    /// Returns the stored array itself, so element changes made by the caller appear in Output.
    /// </summary>
    public ushort[] GetPackageIndexTable()
    {
        return packageIndexTable;
    }

    // a method to generate the AttributeInfo Data field
    public override void Output(PrimitiveBag pb)
    {
        base.Output(pb);

        // The body is a 2-byte count plus 2 bytes per index; with three packages that is 3 * 2 + 2
        // = 8.
        var pdLen = numberOfPackages * 2 + 2;
        pb.PutInt(pdLen);
        pb.PutUnsignedShort((ushort)numberOfPackages);
        for (var i = 0; i < numberOfPackages; i++) pb.PutUnsignedShort(packageIndexTable[i]);
    }
}

public class ModuleMainClassAttributeInfo : AttributeInfo
{
    // The Main-Class name index.
    public ushort MainClassIndex { get; set; }

    // default constructor
    public ModuleMainClassAttributeInfo()
    {
        Name = "ModuleMainClass";
    }

    // constructor loads data based on a GenericAttributeInfo
    public ModuleMainClassAttributeInfo(GenericAttributeInfo gai)
    {
        var pb = new PrimitiveBag(gai.Data.Length);
        pb.Put(gai.Data);
        pb.Flip();

        Name = "ModuleMainClass";
        NameIndex = gai.NameIndex;

        try
        {
            MainClassIndex = pb.GetUnsignedShort();
        }
        catch (BagUnderflowException)
        {
            Console.WriteLine("Could not determine ModuleMainClass attribute information.");
        }
    }

    // a method to generate the AttributeInfo Data field
    public override void Output(PrimitiveBag pb)
    {
        base.Output(pb);

        // The body is always exactly one 2-byte index.
        pb.PutInt(2);
        pb.PutUnsignedShort(MainClassIndex);
    }
}
