/*
 * Holds one row of storico_calcoli. Every value column is nullable or a string, so a row read back
 * may have any of them unset, and only Id is always present.
 */
using System;

namespace Cedole.Models;

public partial class StoricoCalcoli
{
    public int Id { get; set; }

    public DateTime? DataCalcolo { get; set; }

    public decimal? Prezzo { get; set; }

    public decimal? Tasso { get; set; }

    public decimal? Netgain { get; set; }

    public decimal? Capitale { get; set; }

    public string Scadenza { get; set; }

    public decimal? Cedolanetta { get; set; }

    public int? Numerocedole { get; set; }

    public decimal? Gudagnocontocapitale { get; set; }

    public string Mesicedole { get; set; }
}
