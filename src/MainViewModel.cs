/*
 * Binds a view to bond inputs, works out the coupon dates still to come, the net coupon, the
 * capital gain and the total net return, and stores each calculation as a database history row.
 * The constructor loads the history and wires three commands. CalcolaRendimento reads the string
 * inputs with Italian number formats and fills CedoleFuture and the result strings. It then raises
 * change notifications for them and saves a StoricoCalcoli row. CaricaStorico reloads Storico
 * newest first, but a calculation does not reload it, so a new row appears only after
 * AggiornaStoricoCommand runs.
 */
using Cedole.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Cedole;

internal class MainViewModel : INotifyPropertyChanged
{

    private string? _scadenzaInput;
    private string? _mesiCedolaInput;
    private string? _tasso;
    /// <summary>
    /// Unlike the other inputs, the capital is bound as a double and is used without parsing.
    /// </summary>
    private double _capitale;
    private string? _prezzoMercato;
    private string? _rendimentoTotale;



    private string? _propertyForLabel;

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// These output and input properties have plain setters that raise no notification, so
    /// CalcolaRendimento raises PropertyChanged for the results it writes.
    /// </summary>
    public string? DateCedolaRaw { get; set; }
    public string? CedolaNetta { get; set; }
    public string? TotaleCedoleNette { get; set; }
    public string? CountCedole { get; set; }
    public string? MesiCedolaRaw { get; set; }
    public string? GiornoCedola { get; set; }
    public string? DurataResidua { get; set; }
    public string? CapitalGain { get; set; }
    public string? ScadenzaInput
    {
        get => _scadenzaInput;
        set
        {
            _scadenzaInput = value;
            OnPropertyChanged(nameof(ScadenzaInput));
        }
    }
    public string? MesiCedolaInput
    {
        get => _mesiCedolaInput;
        set
        {
            _mesiCedolaInput = value;
            OnPropertyChanged(nameof(MesiCedolaInput));
        }
    }

    public string? Tasso
    {
        get => _tasso;
        set
        {
            _tasso = value;
            OnPropertyChanged(nameof(Tasso));
        }
    }
    public double Capitale
    {
        get => _capitale;
        set
        {
            _capitale = value;
            OnPropertyChanged(nameof(Capitale));
        }
    }
    public string? PrezzoMercato
    {
        get => _prezzoMercato;
        set
        {
            _prezzoMercato = value;
            OnPropertyChanged(nameof(PrezzoMercato));
        }
    }

    public string? RendimentoTotale
    {
        get => _rendimentoTotale;
        set
        {
            _rendimentoTotale = value;
            OnPropertyChanged(nameof(RendimentoTotale));

        }
    }

    /// <summary>
    /// CalcolaRendimento clears and refills this list each run, holding one formatted date string
    /// for each remaining coupon.
    /// </summary>
    public ObservableCollection<string> CedoleFuture { get; set; } = new();
    public ObservableCollection<StoricoCalcoli> Storico { get; set; } = new();

    public string? PropertyForLabel
    {
        get => _propertyForLabel;
        set
        {
            _propertyForLabel = value;
            OnPropertyChanged(nameof(PropertyForLabel));
        }
    }
    public ICommand ClickCommand { get; }
    public ICommand CalcolaRendimentoCommand { get; }
    public ICommand AggiornaStoricoCommand { get; }

    public MainViewModel()
    {
        // This runs before the commands are assigned; it needs only Storico, which its initializer
        // has already created.
        CaricaStorico();
        PropertyForLabel = "Initial Text";            // set initial value, if any . . .
        ClickCommand = new RelayCommand(OnButtonClick);
        CalcolaRendimentoCommand = new RelayCommand(CalcolaRendimento);
        AggiornaStoricoCommand = new RelayCommand(CaricaStorico);
    }

    void OnButtonClick()
    {
        PropertyForLabel = DateTime.Now.ToString();
    }

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void CaricaStorico()
    {

        // The list is cleared before the try, so a failed load leaves it empty instead of keeping
        // stale rows.
        Storico.Clear();
        try
        {
            using var db = new BtpContext();

            // ToList loads every row before the context is disposed at the end of the try block.
            foreach (var s in db.StoricoCalcolis.OrderByDescending(s => s.DataCalcolo).ToList())
            {
                Storico.Add(s);
            }
        }
        catch (Exception)
        {
            // Errori ignorati, ad esempio connessione fallita o tabella vuota
        }
        OnPropertyChanged(nameof(Storico));
    }


    /// <summary>
    /// Returns without effect if the maturity date does not parse. An unparsable rate or price
    /// becomes 0, a day outside 1-31 becomes 15, and a null MesiCedolaInput gives no coupons.
    /// </summary>
    private void CalcolaRendimento()
    {
        // Data di oggi
        DateTime oggi = DateTime.Today;

        // Parsa la data di scadenza
        if (!DateTime.TryParse(ScadenzaInput, out DateTime scadenza))
            return;

        // Parsa il tasso lordo (formato italiano, virgola decimale)
        float.TryParse(Tasso, NumberStyles.Any, new CultureInfo("it-IT"), out float tassoLordo);

        // Parsa il prezzo di mercato (formato italiano, virgola decimale)
        float.TryParse(PrezzoMercato, NumberStyles.Any, new CultureInfo("it-IT"), out float prezzoMercato);

        // The nominal capital is the base for both the coupon amount and the capital gain.
        double capitaleNominale = Capitale;

        // Leggi il giorno fisso della cedola (es:15)
        int.TryParse(GiornoCedola, out int giornoCedola);
        // Fallback: se non valido, usa il giorno 15
        if (giornoCedola <= 0 || giornoCedola > 31)
            giornoCedola = 15;

        // Leggi i mesi disponibili per le cedole:
        var mesiCedola = (MesiCedolaInput ?? "")
            .Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(m => int.TryParse(m, out int val) ? val : -1)
            .Where(m => m >= 1 && m <= 12)
            .Distinct()
            .OrderBy(m => m)
            .ToList();

        // Cedole ancora da pagare
        var cedoleRimanenti = new List<DateTime>();

        // Riempi le cedole per anno, ma solo sui mesi validi
        for (int anno = oggi.Year; anno <= scadenza.Year; anno++)
        {
            // Years run from the current year through the maturity year inclusive, and each listed
            // month is tried once per year. For example, MesiCedolaInput "6-12-6-x-13" becomes the
            // months 6 and 12.
            foreach (int mese in mesiCedola)
            {
                try
                {
                    // An impossible day for the month makes the constructor throw, and the catch
                    // below skips that month instead of moving the day. With day 31 and months 4
                    // and 10, only the October dates are produced.
                    DateTime dataCedola = new DateTime(anno, mese, giornoCedola);

                    // Both bounds are inclusive, so a coupon falling today or on the maturity day
                    // is counted.
                    if (dataCedola >= oggi && dataCedola <= scadenza)
                    {
                        cedoleRimanenti.Add(dataCedola);
                    }
                }
                catch { /* data non valida → ignorare */ }
            }
        }
        cedoleRimanenti = cedoleRimanenti
            .Where(d => d >= oggi)
            .ToList();

        // This uses a flat 365-day year and ignores leap days. Exactly 730 days gives 2.00, and a
        // maturity already past gives a negative value.
        double durataResiduaAnni = (scadenza - oggi).TotalDays / 365.0;

        // CEDOLA NETTA: Cedola Lorda * 0.875

        double cedolaLorda = capitaleNominale * (tassoLordo / 2.0);
        // The annual rate is halved for each payment, whatever the number of listed months, so
        // Tasso is treated as a fraction. With Tasso "0,04" and Capitale 10000, the gross coupon
        // is 200 and the net coupon is 175.
        double cedolaNetta = cedolaLorda * 0.875;

        // TOTALE CEDOLE PAGATE NETTO
        double totaleCedoleNette = cedoleRimanenti.Count * cedolaNetta;

        // CHECK DI SICUREZZA: Se il prezzo d'acquisto non è inserito, proietta solo le cedole
        double plusvalenzaNetta;
        // The price is a percentage of nominal value. With a price of 98,5 and Capitale 10000, the
        // gain is 10000 × 0.015 = 150. A price above 100 gives a negative gain.
        if (prezzoMercato > 0)
        {
            // Logica "Prezzo Pieno" docente:
            // Capital Gain = (100% di rimborso) - (Prezzo speso oggi)
            plusvalenzaNetta = capitaleNominale * (1f - (prezzoMercato / 100f));
        }
        else
        {
            // A zero or unparsable price leaves only the coupon income in the total.
            plusvalenzaNetta = 0f;
        }


           
        // With the examples above and four remaining coupons, the total is 150 + 4 × 175 = 850.
        double guadagnoTotaleNetto = plusvalenzaNetta + totaleCedoleNette;
        
        // AGGIORNA VISTA
        CedoleFuture.Clear();

        foreach (var c in cedoleRimanenti)
        {
            // MMM with the it-IT culture gives abbreviated Italian month names.
            CedoleFuture.Add(c.ToString("dd MMM yyyy", new CultureInfo("it-IT")));
        }

        CedolaNetta = cedolaNetta.ToString("C2", new CultureInfo("it-IT"));
        TotaleCedoleNette = totaleCedoleNette.ToString("C2", new CultureInfo("it-IT"));
        CountCedole = cedoleRimanenti.Count.ToString("0");
        RendimentoTotale = guadagnoTotaleNetto.ToString("C2", new CultureInfo("it-IT"));
        // The remaining term uses a dot as the decimal separator, while the amounts use Italian
        // currency formatting.
        DurataResidua = durataResiduaAnni.ToString("0.00", CultureInfo.InvariantCulture);
        CapitalGain = plusvalenzaNetta.ToString("C2", new CultureInfo("it-IT"));

        // These properties do not notify on their own, so without these calls bound labels keep
        // showing their old values.
        OnPropertyChanged(nameof(CedolaNetta));
        OnPropertyChanged(nameof(TotaleCedoleNette));
        OnPropertyChanged(nameof(CountCedole));
        OnPropertyChanged(nameof(RendimentoTotale));
        OnPropertyChanged(nameof(DurataResidua));
        OnPropertyChanged(nameof(CapitalGain));
        
        // The save is not wrapped in a try, unlike CaricaStorico, so a database error escapes the
        // command.
        using var db = new BtpContext();
        // The net coupon and capital gain are recovered by parsing their formatted currency
        // strings back after removing the euro sign, then rounded to two decimals. Scadenza is
        // stored as text in the current culture's date format.
        var calcolo = new StoricoCalcoli
        {
            DataCalcolo = DateTime.Now,
            Prezzo = Convert.ToDecimal(prezzoMercato),
            Tasso = Convert.ToDecimal(tassoLordo),
            Netgain = Math.Round( Convert.ToDecimal(guadagnoTotaleNetto), 2),  
            Capitale = Convert.ToDecimal(Capitale),
            Scadenza = Convert.ToString(scadenza),
            Cedolanetta = Math.Round(Decimal.Parse(CedolaNetta.Replace("€", "").Trim(), new CultureInfo("it-IT")), 2),
            Numerocedole = cedoleRimanenti.Count,
            Gudagnocontocapitale = Math.Round(Decimal.Parse(CapitalGain.Replace("€", "").Trim(), new CultureInfo("it-IT")), 2),
            Mesicedole = string.Join(", ", mesiCedola)
        };

        // The saved row reaches Storico only when the history is reloaded.
        db.StoricoCalcolis.Add(calcolo);
        db.SaveChanges();
    }

   
    }
