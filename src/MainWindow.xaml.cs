/*
 * Runs a puzzle on a grid of coloured squares. Clicking a square removes its up/down/left/right
 * group of the same colour when that group has two or more members, adds to the score, lets the
 * squares above fall, closes empty columns toward the left and drops in squares held back per
 * column. The array čtverce is the logical grid and changes at once. The Rectangles' margins lag
 * behind and Animace moves them in small steps on a 30 ms timer until they match their cells.
 * NajítSousedy is the flood fill shared by hover highlighting, removal and ZkontrolovatKonec,
 * which runs after each click to detect when no group is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Padající_čtverce
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Drives the falling and sliding motion. NováHra creates it stopped, each removal starts
        /// it, and it stops itself on a tick where no square moved.
        /// </summary>
        DispatcherTimer časAnimace;
        /// <summary>
        /// Logical grid indexed [column, row], with row 0 at the top; a null cell is empty. Each
        /// non-null entry is also a child of hra, so removing a square means both clearing the cell
        /// and removing the child.
        /// </summary>
        Rectangle[,] čtverce;

        /// <summary>
        /// Board size as set for the game, X columns by Y rows. It does not shrink when columns are
        /// closed, unlike sloupce, which counts the columns still in play and bounds most column
        /// loops.
        /// </summary>
        Point velikost = new Point(0, 0);
        int sloupce;
        int početBarev;
        int početNeviditelných;
        /// <summary>
        /// Per column, how many squares are still to be dropped in from above. It is shifted
        /// together with the columns when one is closed, and a column with a non-zero count is
        /// never closed.
        /// </summary>
        int[] neviditelnéSloupce;
        int body;

        /// <summary>
        /// Palette picked by index; náhoda.Next(barev) chooses among the first barev entries.
        /// </summary>
        Color[] barvy = new Color[]
        {
            Color.FromRgb(40, 200, 0),
            Color.FromRgb(255, 235, 0),
            Color.FromRgb(255, 28, 28),
            Color.FromRgb(0, 132, 211),
            Color.FromRgb(214, 35, 255),
            Color.FromRgb(255, 160, 0),
            Color.FromRgb(150, 150, 150),
            Color.FromRgb(255, 159, 220)
        };

        /// <summary>
        /// True from the start of a game until the end dialog is shown, so that dialog appears only
        /// once per game.
        /// </summary>
        bool probíháHra;
        DispatcherTimer čas;
        int sekund;

        KonecHry konecHry = new KonecHry();
        Random náhoda = new Random();
        NováHra nováHra = new NováHra();
        /// <summary>
        /// Hovering and removal are ignored while this is true; TlačítkoPauza toggles it together
        /// with the seconds timer.
        /// </summary>
        bool pauza = true;
        Návod návod = new Návod();
        OHře oHře = new OHře();

        public MainWindow()
        {
            InitializeComponent();
            // Starts a 10 by 10 board with no held-back squares and three colours.
            NováHra(10, 10, 0, 3);
        }

        /// <summary>
        /// Resets all state for a fresh board. It may run over an existing game, so the old
        /// rectangles leave hra first and the old clock is stopped.
        /// </summary>
        private void NováHra(int šířka, int výška, int neviditelné, int barev)
        {
            if (čtverce != null)
            {
                foreach (Rectangle čtverec in čtverce)
                {
                    if (čtverec != null)
                    {
                        hra.Children.Remove(čtverec);
                    }
                }                
            }

            if (čas != null) { čas.Stop(); }
            sekund = 0;
            textČas.Text = "0:00";
            
            // Each cell takes 30 pixels. Squares are 31 pixels wide so neighbouring outlines
            // overlap, and the extra pixel leaves room for the last one.
            hra.Width = 30 * šířka + 1;
            hra.Height = 30 * výška + 1;
            sloupce = šířka;
            velikost = new Point(šířka, výška);
            početBarev = barev;
            početNeviditelných = neviditelné;
            // Every column starts with the same number of held-back squares.
            neviditelnéSloupce = new int[šířka];
            for (int i = 0; i < šířka; i++)
            {
                neviditelnéSloupce[i] = neviditelné;
            }

            čtverce = new Rectangle[šířka, výška];

            for (int x = 0; x < šířka; x++)
            {
                for (int y = 0; y < výška; y++)
                {
                    VykreslitČtverec(x, y, náhoda.Next(barev));
                }
            }

            // A fresh clock is created for each game and ticks once a second.
            čas = new DispatcherTimer();
            čas.Tick += PřidatSekundu;
            čas.Interval = new TimeSpan(0, 0, 1);
            čas.Start();

            // Not started here: the board is drawn in place, and only a removal needs motion.
            časAnimace = new DispatcherTimer();
            časAnimace.Tick += Animace;
            časAnimace.Interval = new TimeSpan(0, 0, 0, 0, 30);

            // Unpauses and re-enables the pause button, which the end of a previous game disabled.
            pauza = false;
            buttonPauza.Content = "Pauza";
            buttonPauza.IsEnabled = true;
            body = 0;
            PřidatBody(0);

            // Checked at once because a random board may hold no group of two, in which case the
            // end dialog appears straight away.
            probíháHra = true;
            ZkontrolovatKonec();
        }

        /// <summary>
        /// Formats elapsed seconds as minutes and two-digit seconds; for example, 75 gives "1:15".
        /// </summary>
        private void PřidatSekundu(object source, EventArgs args)
        {
            sekund++;
            int minut = sekund / 60;
            int zbývajícíSekundy = sekund % 60;
            textČas.Text = String.Format("{0}:{1:D2}", minut, zbývajícíSekundy);
        }

        /// <summary>
        /// One animation frame. Each square moves a quarter cell (7.5 px) down or an eighth of a
        /// cell (3.75 px) sideways toward its cell's position, so a one-cell fall takes four ticks
        /// and a one-cell slide takes eight.
        /// </summary>
        private void Animace(object source, EventArgs args)
        {
            try
            {
                // Stays false only if no square moved this frame, which ends the animation.
                bool adjust = false;
                for (int x = 0; x < sloupce; x++)
                {
                    for (int y = 0; y < velikost.Y; y++)
                    {
                        if (čtverce[x, y] != null)
                        {
                            int souřadniceY = y * 30;
                            int skutečnáSouřadniceY = (int)čtverce[x, y].Margin.Top;
                            // The target left edge centres the remaining sloupce columns in the
                            // fixed-width hra. Example: a 10-wide board (hra.Width 301) with 9
                            // columns left gives an offset of (300 - 270) / 2 = 15.
                            int souřadniceX = x * 30 + ((int)hra.Width - 1 - sloupce * 30) / 2;
                            int skutečnáSouřadniceX = (int)čtverce[x, y].Margin.Left;

                            // Vertical motion only goes downward, because squares fall into lower
                            // cells and new ones start above the board. Targets and start
                            // positions are multiples of 30, so 7.5-pixel steps land on them
                            // exactly.
                            if (souřadniceY != skutečnáSouřadniceY)
                            {
                                adjust = true;
                                čtverce[x, y].Margin = new Thickness(
                                    čtverce[x, y].Margin.Left,
                                    čtverce[x, y].Margin.Top + 7.5,
                                    0, 0);
                            }

                            // Margins are truncated to whole pixels before comparing. Example: a
                            // square drawn at 0.5 with a target of 15 moves through 4.25, 8, 11.75
                            // and 15.5, which truncates to 15, and then stops.
                            if (souřadniceX < skutečnáSouřadniceX)
                            {
                                adjust = true;
                                čtverce[x, y].Margin = new Thickness(
                                    čtverce[x, y].Margin.Left - 3.75,
                                    čtverce[x, y].Margin.Top,
                                    0, 0);
                            }
                            else if (souřadniceX > skutečnáSouřadniceX)
                            {
                                adjust = true;
                                čtverce[x, y].Margin = new Thickness(
                                    čtverce[x, y].Margin.Left + 3.75,
                                    čtverce[x, y].Margin.Top,
                                    0, 0);
                            }
                        }
                    }
                }

                if (!adjust)
                {
                    časAnimace.Stop();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        private void NajetíNaČtverec(object sender, MouseEventArgs e)
        {
            ČtverecHover(sender as Rectangle, true);
        }

        private void OdjetíZeČtverce(object sender, MouseEventArgs e)
        {
            ČtverecHover(sender as Rectangle, false);
        }

        /// <summary>
        /// Highlights the hovered square's whole group. A lone square gives an empty neighbour list
        /// and is not highlighted, matching the rule that groups of at least two can be removed.
        /// </summary>
        private void ČtverecHover(Rectangle čtverec, bool najíždění)
        {
            // Ignored while paused.
            if (!pauza)
            {
                Point pozice = NajítPozici(čtverec);
                ArrayList sousedé = NajítSousedy(pozice);
                if (sousedé.Count != 0)
                {
                    sousedé.Add(pozice);
                    foreach (Point sousedníČtverec in sousedé)
                    {
                        // The search result already holds the square itself, so adding it
                        // again only sets it twice, and the whole group gets the same look.
                        čtverec = čtverce[(int)sousedníČtverec.X, (int)sousedníČtverec.Y];
                        // Entering dims the group and shows a hand cursor; leaving restores full
                        // opacity and the arrow cursor.
                        if (najíždění)
                        {
                            čtverec.Opacity = 0.6;
                            čtverec.Cursor = Cursors.Hand;
                        }
                        else
                        {
                            čtverec.Opacity = 1;
                            čtverec.Cursor = Cursors.Arrow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Breadth-first flood fill from pozice over same-coloured cells above, below, left and
        /// right. The start cell is not seeded into the result, so it appears only when a neighbour
        /// leads back to it: a lone square yields an empty list, and a group of n ≥ 2 yields
        /// exactly n points. Colours are compared through the brushes' ToString text. Any exception
        /// is shown in a message box, and the list gathered so far is returned.
        /// </summary>
        private ArrayList NajítSousedy(Point pozice)
        {
            ArrayList sousedé = new ArrayList();

            try
            {
                Queue ke_zpracování = new Queue();
                ke_zpracování.Enqueue(pozice);
                while (ke_zpracování.Count != 0)
                {
                    Point aktuální = (Point)ke_zpracování.Dequeue();
                    Point[] soused_souřadnice = new Point[4]
                    {
                        new Point(aktuální.X - 1, aktuální.Y),
                        new Point(aktuální.X + 1, aktuální.Y),
                        new Point(aktuální.X, aktuální.Y - 1),
                        new Point(aktuální.X, aktuální.Y + 1)
                    };


                    foreach (Point souřadnice in soused_souřadnice)
                    {
                        // Bounds use sloupce, so closed columns on the right are never searched.
                        // InArray keeps each cell to one entry, which also ends the loop.
                        if (souřadnice.X >= 0
                            && souřadnice.Y >= 0
                            && souřadnice.X < sloupce
                            && souřadnice.Y < velikost.Y
                            && čtverce[(int)souřadnice.X, (int)souřadnice.Y] != null
                            && čtverce[(int)aktuální.X, (int)aktuální.Y] != null
                            && !PomocnéMetody.InArray(souřadnice, sousedé)
                            && čtverce[(int)souřadnice.X, (int)souřadnice.Y].Fill.ToString()
                                == čtverce[(int)aktuální.X, (int)aktuální.Y].Fill.ToString())
                        {
                            sousedé.Add(souřadnice);
                            ke_zpracování.Enqueue(souřadnice);
                        }
                    }
                }
            }
            catch (Exception exc) { MessageBox.Show(exc.ToString()); }

            return sousedé;
        }

        /// <summary>
        /// Finds the cell holding this exact Rectangle by reference, scanning the full board; if no
        /// cell holds it, (0, 0) is returned.
        /// </summary>
        private Point NajítPozici(Rectangle čtverec)
        {
            Point pozice = new Point();
            for (int x = 0; x < (int)velikost.X; x++)
            {
                for (int y = 0; y < (int)velikost.Y; y++)
                {
                    if (čtverec == čtverce[x, y])
                    {
                        pozice = new Point(x, y);
                    }
                }
            }
            return pozice;
        }

        /// <summary>
        /// Creates the square for cell (x, y) with colour index barva, registers it in čtverce and
        /// hra, and places it at its cell, centred among the current sloupce columns.
        /// </summary>
        private void VykreslitČtverec(int x, int y, int barva)
        {
            Rectangle čtverec = new Rectangle();
            čtverce[x, y] = čtverec;
            čtverec.Width = 31;
            čtverec.Height = 31;
            čtverec.Stroke = new SolidColorBrush(Colors.Black);
            čtverec.Fill = new SolidColorBrush(barvy[barva]);
            čtverec.Margin = new Thickness(x * 30 + (hra.Width - sloupce * 30) / 2, y * 30, 0, 0);

            // Every square carries the hover and click handlers, including squares dropped in
            // later.
            čtverec.MouseEnter += NajetíNaČtverec;
            čtverec.MouseLeave += OdjetíZeČtverce;
            čtverec.MouseUp += OdstraněníČtverců;

            hra.Children.Add(čtverec);
        }

        /// <summary>
        /// Click handler for a whole move: remove the group, apply gravity, close empty columns,
        /// drop in held-back squares, start the animation, then check for the end.
        /// </summary>
        private void OdstraněníČtverců(object sender, MouseButtonEventArgs e)
        {
            if (!pauza)
            {
                Rectangle čtverec = sender as Rectangle;
                Point pozice = NajítPozici(čtverec);
                ArrayList sousedé = NajítSousedy(pozice);
                if (sousedé.Count != 0)
                {
                    // Triangular score n(n+1)/2, where n is the group size, since the search result
                    // already holds the clicked square. Example: n = 3 gives 6 points.
                    PřidatBody(sousedé.Count * (sousedé.Count + 1) / 2);
                    sousedé.Add(pozice);
                    foreach (Point soused in sousedé)
                    {
                        hra.Children.Remove(čtverce[(int)soused.X, (int)soused.Y]);
                        čtverce[(int)soused.X, (int)soused.Y] = null;
                    }

                    // Gravity. Each pass scans from the second-lowest row upward and moves any
                    // square one cell down into an empty cell below it, and passes repeat until
                    // one moves nothing. Example: a square with two empty cells under it moves
                    // once per pass, settles on the second pass, and a third pass with no moves
                    // ends the loop.
                    bool adjust = false;
                    do
                    {
                        adjust = false;
                        for (int y = (int)velikost.Y - 2; y >= 0; y--)
                        {
                            for (int x = 0; x < (int)velikost.X; x++)
                            {
                                if (čtverce[x, y] != null)
                                {
                                    if (čtverce[x, y + 1] == null)
                                    {
                                        adjust = true;
                                        čtverce[x, y + 1] = čtverce[x, y];
                                        čtverce[x, y] = null;
                                    }
                                }
                            }
                        }
                    } while (adjust);

                    // Closes columns that are fully empty and have nothing left to drop in. Every
                    // column to the right shifts one place left together with its held-back count,
                    // and x steps back so the column that moved into x is checked too.
                    for (int x = 0; x < sloupce; x++)
                    {
                        bool prázdnýSloupec = true;
                        if (neviditelnéSloupce[x] != 0)
                        {
                            prázdnýSloupec = false;
                        }
                        else
                        {
                            for (int y = 0; y < velikost.Y; y++)
                            {
                                if (čtverce[x, y] != null)
                                {
                                    prázdnýSloupec = false;
                                    break;
                                }
                            }
                        }
                        if (prázdnýSloupec)
                        {
                            int výmazaný = x;
                            for (int nastavení = 0; nastavení < sloupce; nastavení++)
                            {
                                if (nastavení > výmazaný)
                                {
                                    for (int y = 0; y < velikost.Y; y++)
                                    {
                                        if (čtverce[nastavení, y] != null)
                                        {
                                            čtverce[nastavení - 1, y] = čtverce[nastavení, y];
                                            čtverce[nastavení, y] = null;
                                        }
                                    }
                                    neviditelnéSloupce[nastavení - 1] = neviditelnéSloupce[nastavení];
                                    neviditelnéSloupce[nastavení] = 0;
                                }
                            }
                            x--;
                            // sloupce shrinks by one per closed column while velikost.X stays the
                            // same, so cells beyond sloupce remain null.
                            sloupce--;
                        }
                    }

                    // Fills empty cells from the bottom of each column upward while that column's
                    // count lasts, each new square starting above the board so it falls in.
                    // Example: a column with rows 0 to 2 empty and a count of 2 gets squares in
                    // rows 2 and 1, starting at -30 and -60, and row 0 stays empty.
                    if (početNeviditelných != 0)
                    {
                        for (int x = 0; x < sloupce; x++)
                        {
                            if (neviditelnéSloupce[x] != 0)
                            {
                                int počítadloPřidaných = 0;
                                for (int y = (int)velikost.Y - 1; y >= 0 && neviditelnéSloupce[x] != 0; y--)
                                {
                                    if (čtverce[x, y] == null)
                                    {
                                        počítadloPřidaných++;
                                        neviditelnéSloupce[x]--;
                                        VykreslitČtverec(x, y, náhoda.Next(početBarev));
                                        čtverce[x, y].Margin = new Thickness(
                                            čtverce[x, y].Margin.Left,
                                            počítadloPřidaných * -30,
                                            0, 0);
                                    }
                                }
                            }
                        }
                    }

                    // Started even if nothing has to move; the first tick then finds every square
                    // in place and stops the timer.
                    časAnimace.Start();
                }
            }
            // Runs after every click, including clicks while paused and clicks on a lone square.
            ZkontrolovatKonec();
        }

        /// <summary>
        /// Adds to the score and shows it with Czech plural endings: 1 keeps "bod", 2 to 4 take
        /// "y", and every other value, 0 included, takes "ů".
        /// </summary>
        private void PřidatBody(int přidat)
        {
            body += přidat;
            string zobrazenéBody = body + " bod";
            if (body > 1 && body < 5)
            {
                zobrazenéBody += "y";
            }
            else if (body != 1)
            {
                zobrazenéBody += "ů";
            }
            textBody.Text = zobrazenéBody;
        }

        /// <summary>
        /// The game ends when no remaining square belongs to a group of two or more. zbývající
        /// counts the squares on the board plus all held-back squares, and only a non-zero count
        /// changes the dialog's texts.
        /// </summary>
        private void ZkontrolovatKonec()
        {
            bool konec = true;
            int zbývající = 0;

            // The loop does not stop at the first group found, because it also counts every
            // square.
            foreach (Rectangle čtverec in čtverce)
            {
                if (čtverec != null)
                {
                    Point pozice = NajítPozici(čtverec);
                    ArrayList sousedé = NajítSousedy(pozice);
                    if (sousedé.Count != 0)
                    {
                        konec = false;
                    }
                    zbývající++;
                }
            }

            foreach (int sloupec in neviditelnéSloupce)
            {
                zbývající += sloupec;
            }

            // probíháHra keeps a later call from opening a second dialog after the game has ended.
            if (konec && probíháHra)
            {
                čas.Stop();
                buttonPauza.IsEnabled = false;
                // A new window each time. Its new-game button both closes it and opens the
                // settings dialog.
                konecHry = new KonecHry();
                konecHry.Owner = this;
                konecHry.zavřít.Click += ZavřítKonecHry;
                konecHry.nováHra.Click += ZavřítKonecHry;
                konecHry.nováHra.Click += TlačítkoNováHra;
                // The wording follows Czech count forms: 1, 2 to 4, and 5 or more.
                if (zbývající != 0)
                {
                    konecHry.gratulace.Text = "Bohužel,";
                    if (zbývající == 1)
                    {
                        konecHry.zbylo.Text = "zbyl 1 čtverec.";
                    }
                    else if (zbývající < 5)
                    {
                        konecHry.zbylo.Text = "zbyli " + zbývající + " čtverce.";
                    }
                    else
                    {
                        konecHry.zbylo.Text = "zbylo " + zbývající + " čtverců.";
                    }
                }
                konecHry.Show();
                probíháHra = false;
            }
        }

        private void ZavřítKonecHry(object sender, RoutedEventArgs e)
        {
            konecHry.Close();
        }

        /// <summary>
        /// Does nothing before a clock exists. Pausing stops only the clock and input, so a running
        /// animation still finishes.
        /// </summary>
        private void TlačítkoPauza(object sender, RoutedEventArgs e)
        {
            if (čas != null)
            {
                if (pauza)
                {
                    pauza = false;
                    čas.Start();
                    buttonPauza.Content = "Pauza";
                }
                else
                {
                    pauza = true;
                    čas.Stop();
                    buttonPauza.Content = "Pokračovat";
                }                
            }
        }

        private void TlačítkoNováHra(object sender, RoutedEventArgs e)
        {
            // Opens the settings dialog filled with the current values. The column field shows
            // velikost.X, the board's full width, not the number of columns left.
            nováHra = new NováHra();
            nováHra.Owner = this;
            nováHra.Show();
            nováHra.sloupce.Text = "" + velikost.X;
            nováHra.řádky.Text = "" + velikost.Y;
            nováHra.barvy.Text = "" + početBarev;
            nováHra.neviditelné.Text = "" + početNeviditelných;
            nováHra.tlačítkoNováHra.Click += NastavitNovouHru;
            nováHra.tlačítkoStorno.Click += ZavřítNovouHru;
            // Enter also starts the game, but only while the start button is enabled, which is
            // where the field values are checked.
            nováHra.KeyUp += NováHraZmáčknutaKlávesa;
            nováHra.sloupce.Focus();
        }

        private void NováHraZmáčknutaKlávesa(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && nováHra.tlačítkoNováHra.IsEnabled)
            {
                // Arguments are parsed in the order columns, rows, held-back count, colours,
                // matching NováHra's parameters.
                NováHra(
                    Int32.Parse(nováHra.sloupce.Text),
                    Int32.Parse(nováHra.řádky.Text),
                    Int32.Parse(nováHra.neviditelné.Text),
                    Int32.Parse(nováHra.barvy.Text));
                nováHra.Close();
            }
        }

        public void NastavitNovouHru(object sender, RoutedEventArgs e)
        {
            // Same parsing as the Enter path, triggered by the button click.
            NováHra(
                Int32.Parse(nováHra.sloupce.Text),
                Int32.Parse(nováHra.řádky.Text),
                Int32.Parse(nováHra.neviditelné.Text),
                Int32.Parse(nováHra.barvy.Text));
            nováHra.Close();
        }

        public void ZavřítNovouHru(object sender, RoutedEventArgs e)
        {
            nováHra.Close();
        }

        private void ZavřeníOkna(object sender, EventArgs e)
        {
            // Ends the application when the main window closes.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// When the main window is activated, any open settings or end dialog is brought to the
        /// front over it.
        /// </summary>
        private void AktivaceOkna(object sender, EventArgs e)
        {
            if (nováHra.IsVisible)
            {
                nováHra.Activate();
            }
            if (konecHry.IsVisible)
            {
                konecHry.Activate();
            }
        }

        /// <summary>
        /// Allows only one help window at a time. A new one is made each time because a closed WPF
        /// window cannot be shown again.
        /// </summary>
        private void TlačítkoNávod(object sender, RoutedEventArgs e)
        {
            if (návod.IsVisible == false)
            {
                návod = new Návod();
                návod.Owner = this;
                návod.zavřítNávod.Click += ZavřítNávod;
                návod.Show();
            }
        }

        private void TlačítkoOHře(object sender, RoutedEventArgs e)
        {
            if (oHře.IsVisible == false)
            {
                oHře = new OHře();
                oHře.Owner = this;
                oHře.zavřítOHře.Click += ZavřítOHře;
                oHře.Show();
            }
        }

        private void ZavřítNávod(object sender, RoutedEventArgs e)
        {
            návod.Close();
        }

        private void ZavřítOHře(object sender, RoutedEventArgs e)
        {
            oHře.Close();
        }
    }

    internal class PomocnéMetody
    {
        /// <summary>
        /// Linear search for a point in an ArrayList, comparing coordinates with Point's equality
        /// operator; the foreach casts each item, so the list must hold only Point values.
        /// </summary>
        public static bool InArray(Point položka, ArrayList pole)
        {
            bool najito = false;
            foreach (Point testovanaPolozka in pole)
            {
                if (testovanaPolozka == položka)
                {
                    najito = true;
                    break;
                }
            }
            return najito;
        }
    }
}
