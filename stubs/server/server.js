// Stand-in for the game's PHP server: not the real server, a plain one that lets the client run.
// It serves /api2.5/<name>.php?... over HTTP and socket.io on one port of 127.0.0.1 (setting PORT)
// and keeps its state in memory: accounts, device uid -> player, banks, a few seeded tables with
// seated robot players (who call what is bet, or check), and leagues. Every answer is worked out
// from the query and that state. Passwords come in a POST form's body, never in the query.
'use strict';
const http = require('http');
const { Server } = require('socket.io');

const PORT = Number(process.env.PORT || 8080);
const START_BANK = 250000;
const ITEMS = { eng1: 50000, eng2: 150000, eng3: 400000, eng4: 1000000, eng5: 2500000, eng6: 7500000 };
const JACKPOT_COST = { low: 1000, med: 5000, hi: 10000 };
const ROBOT_TURN = 600;
const RANKS = ['2', '3', '4', '5', '6', '7', '8', '9', '10', 'J', 'Q', 'K', 'A'];
const SUITS = ['S', 'H', 'D', 'C'];
const RANK_NAMES = { 2: 'Twos', 3: 'Threes', 4: 'Fours', 5: 'Fives', 6: 'Sixes', 7: 'Sevens', 8: 'Eights', 9: 'Nines', 10: 'Tens', 11: 'Jacks', 12: 'Queens', 13: 'Kings', 14: 'Aces' };
// A 1x1 grey baseline JPEG: the avatars' blank placeholder.
const BLANK_JPG = Buffer.from('ffd8ffdb004300' + '01'.repeat(64) + 'ffc0000b080001000101011100' +
  'ffc4001400' + '01' + '00'.repeat(15) + '00' + 'ffc4001410' + '01' + '00'.repeat(15) + '00' +
  'ffda000801010000003f003fffd9', 'hex');

// ---- State -------------------------------------------------------------------------------

const players = new Map();   // lower-case name -> player
const devices = new Map();   // device uid -> player name
const leagues = [
  { id: 1, venueId: 11, title: 'Rookie League', type: 'Weekly', info: 'Play ten hands a week to stay in.', fee: 0, award: '$100,000 to the winner', points: 1200, minLevel: 1 },
  { id: 2, venueId: 12, title: 'High Rollers', type: 'Monthly', info: 'Big stakes, big pots.', fee: 50000, award: '$5,000,000 to the winner', points: 8400, minLevel: 5 },
  { id: 3, venueId: 13, title: 'Night Owls', type: 'Daily', info: 'Late tables, every night.', fee: 10000, award: '$500,000 to the winner', points: 300, minLevel: 2 },
];
const tables = [];
let rounds = 0;

function money(n) { return '$' + Math.round(n).toLocaleString('en-US'); }
function level(p) { return 1 + Math.floor(p.points / 50); }

function newPlayer(name, fields) {
  const p = Object.assign({ name, password: '', email: '', bank: START_BANK, avatar: 'avatar1.jpg', language: 'en',
    country: '', countryName: '', facebookId: '', guest: false, points: 0, gold: 0, handsPlayed: 0, handsWon: 0,
    tPlayed: 0, tWon: 0, streak: 0, leagueId: 0, hilo: { card: '', win: 0 }, chat: '', jackpot: '' }, fields);
  players.set(name.toLowerCase(), p);
  return p;
}

function seedTable(id, name, type, seats, speed, sb, low, limit, colour, robots) {
  const t = { id, name, type, seats, speed, sb, bb: sb * 2, low, limit, colour, seat: new Array(seats).fill(null),
    hand: 0, dealer: 0, board: [], deck: [], pot: 0, streetBet: 0, toAct: -1, turnStart: 0, next: 0,
    winners: [], text: 'Waiting for players', sfx: '', jackpot: { low: 25000, med: 150000, hi: 1000000 }, payout: 0,
    jackpotWin: '', jackpotKey: '', time: 0 };
  robots.forEach((r, i) => {
    const p = newPlayer(r, { robot: true, avatar: 'avatar' + (i + 2) + '.jpg', country: 'gb', points: 120 });
    t.seat[i * 2] = { name: p.name, stack: limit / 2, cards: [], bet: 0, lbet: 0, action: '', folded: true, acted: false };
  });
  tables.push(t);
}
seedTable(101, 'Lucky Seven', 's', 9, 10, 500, 20000, 200000, 'Green', ['Rosa', 'Milo']);
seedTable(102, 'River Bend', 's', 9, 10, 500, 20000, 200000, 'Blue', ['Kai', 'Nell']);
seedTable(103, 'Quick Five', 's', 5, 10, 1000, 40000, 400000, 'Red', ['Ivo']);
seedTable(104, 'Fast Lane', 's', 9, 5, 500, 20000, 200000, 'Green', ['Zed']);
seedTable(201, 'Sit and Go Starter', 't', 9, 10, 100, 10000, 10000, 'Blue', ['Lou', 'Bea']);
seedTable(202, 'Turbo Five', 't', 5, 5, 200, 20000, 20000, 'Red', ['Rex']);

// ---- Accounts ----------------------------------------------------------------------------

function profile(p) {
  return { playerName: p.name, playerBank: p.bank.toLocaleString('en-US'), playerBankAmount: String(p.bank),
    playerRank: ['Rookie', 'Regular', 'Shark', 'Pro', 'Legend'][Math.min(4, Math.floor((level(p) - 1) / 3))],
    playerAvatar: p.avatar, language: p.language, playerLevel: String(level(p)), playerLevelPoints: String(p.points),
    playerGold: String(p.gold), gold: String(p.gold), handsplayed: String(p.handsPlayed),
    handsperc: p.handsPlayed ? Math.round(100 * p.handsWon / p.handsPlayed) + '%' : '0%',
    tournamentsplayed: String(p.tPlayed), tournamentswon: String(p.tWon), country: p.country, countryName: p.countryName,
    loadVocab: 'Shuffling the deck...,Finding you a seat...,Polishing the chips...', level: 'Level ' + level(p),
    levelPrg: String((p.points % 50) / 50), error: '' };
}

function current(q) { return players.get((devices.get(q.uid) || '').toLowerCase()); }
function named(name) { return players.get(String(name || '').toLowerCase()); }

function checkName(name, password) {
  if (!name) return 'Please choose a username.';
  if (named(name)) return 'That username is taken.';
  if (!password) return 'Please choose a password.';
  return '';
}

const api = {
  'login.php'(q, host, form) {
    if (q.action === 'process') {
      const p = current(q);
      return { response: p ? profile(p) : { playerName: 'NOUSER', error: '' } };
    }
    if (q.action === 'logout') { devices.delete(q.uid); return { response: { playerName: 'NOUSER', error: '' } }; }
    if (q.facebookId) {
      const p = [...players.values()].find(x => x.facebookId === q.facebookId);
      if (!p) return { response: { playerName: 'FBCREATE', error: '' } };
      devices.set(q.uid, p.name);
      return { response: profile(p) };
    }
    const p = named(q.usr);
    if (!p || p.robot || p.password !== form.pas) return { response: { playerName: 'NOUSER', error: 'Wrong username or password.' } };
    devices.set(q.uid, p.name);
    return { response: profile(p) };
  },

  'create.php'(q, host, form) {
    if (q.action === 'register') {
      const p = current(q);
      const error = p ? checkName(q.user, form.password) : 'Play as a guest first.';
      if (error) return { response: { playerName: 'NA', error } };
      players.delete(p.name.toLowerCase());
      Object.assign(p, { name: q.user, password: form.password, email: q.email || '', guest: false });
      players.set(p.name.toLowerCase(), p);
      devices.set(q.uid, p.name);
      return { response: profile(p) };
    }
    let name = q.user;
    if (q.guest === '1') { do name = 'Guest' + Math.floor(1000 + Math.random() * 9000); while (named(name)); }
    const error = q.guest === '1' ? '' : checkName(name, form.password);
    if (error) return { response: { playerName: 'NA', error } };
    const p = newPlayer(name, { password: form.password || '', email: q.email || '', language: q.language || 'en',
      countryName: q.country || '', avatar: q.av || 'avatar1.jpg', facebookId: q.facebookId || '', guest: q.guest === '1' });
    devices.set(q.uid, p.name);
    return { response: profile(p) };
  },

  'forgot.php'(q) {
    const p = [...players.values()].find(x => x.email && x.email.toLowerCase() === String(q.email || '').toLowerCase());
    return { response: { error: p ? 'We sent the password for ' + p.name + ' to ' + p.email + '.' : 'No account uses that e-mail address.' } };
  },

  'profile.php'(q) {
    const p = named(q.username) || current(q);
    if (!p) return { response: { playerName: 'NOUSER', error: 'No such player.' } };
    let error = '';
    if (q.language) p.language = q.language;
    if (q.avatar) p.avatar = q.avatar === '0' ? (q.facebookId || p.facebookId) : q.avatar;
    if (q.facebookId && !p.facebookId) p.facebookId = q.facebookId;
    if (q.transfer !== undefined) {
      const to = named(q.transfer), amount = Number(q.amount);
      if (!to || to === p) error = 'No player named ' + q.transfer + '.';
      else if (!(amount >= 100000) || amount > p.bank) error = 'You cannot transfer that amount.';
      else { p.bank -= amount; to.bank += amount; }
    }
    return { response: Object.assign(profile(p), { error }) };
  },

  'purchase.php'(q) {
    const p = current(q), chips = ITEMS[q.itemNo];
    if (!p || !chips) return 'NO';
    p.bank += chips;
    return { response: { playerBank: p.bank.toLocaleString('en-US'), playerBankAmount: String(p.bank) } };
  },

  'translate.php'(q) { return q.tl ? '[' + q.tl + '] ' + q.t : q.t; },

  // ---- Menus -----------------------------------------------------------------------------

  'play.php'(q) {
    const p = current(q);
    const answer = t => ({ response: { gameID: String(t.id), tabletype: t.type, seats: String(t.seats), storeId: 'eng', socketSpeed: '0.5', message: '' } });
    if (q.gameId) {
      const t = tables.find(x => String(x.id) === q.gameId);
      return t ? answer(t) : { response: { gameID: '', message: 'That table has closed.' } };
    }
    const budget = Number(q.budget) || 0, jumped = String(q.jump || '').split(',');
    const fit = tables.find(t => t.type === (q.type || 's') && String(t.seats) === String(q.players || t.seats) &&
      String(t.speed) === String(q.speed || t.speed) && t.low <= budget && !jumped.includes(String(t.id)));
    if (fit) return answer(fit);
    if (q.jump !== undefined) return { response: { gameID: '', message: 'No other table is free.' } };
    const least = Math.min(...tables.filter(t => t.type === (q.type || 's')).map(t => t.low));
    return { response: { gameID: '', message: budget < least ? 'Your budget of ' + money(budget) + ' is below the ' + money(least) + ' minimum buy-in.'
      : 'No table matches those settings right now.', bank: p ? String(p.bank) : '0' } };
  },

  'lobby.php'(q) {
    return { response: tables.filter(t => t.type === (q.table || 's')).map(t => ({ gameID: String(t.id), tablename: t.name,
      seatsTaken: String(t.seat.filter(Boolean).length), seats: String(t.seats), sb: money(t.sb), bb: money(t.bb),
      stakes: money(t.low) + ' - ' + money(t.limit) })) };
  },

  'venues.php'(q, host) {
    const p = current(q);
    return { response: leagues.map(l => ({ myLeagueId: String(p ? p.leagueId : 0), leagueId: String(l.id), venueId: String(l.venueId),
      title: l.title, type: l.type, info: l.info, fees: l.fee ? money(l.fee) + ' to join' : 'Free to join', popupType: 'league',
      award: l.award, imageUrl: 'http://' + host + '/api2.5/avatars/league' + l.id + '.jpg', simpleFee: l.fee ? money(l.fee) : 'Free',
      status: p && p.leagueId === l.id ? 'Member' : 'Open', points: String(l.points),
      players: String([...players.values()].filter(x => x.leagueId === l.id).length), minLevel: String(l.minLevel) })) };
  },

  'join_league.php'(q) {
    const p = current(q), l = leagues.find(x => String(x.id) === q.leagueId);
    if (!p || !l) return { response: { message: 'No such league.' } };
    if (p.bank < l.fee) return { response: { message: 'You need ' + money(l.fee) + ' to join.' } };
    p.bank -= l.fee;
    p.leagueId = l.id;
    return { response: { message: 'You joined ' + l.title + '.' } };
  },

  'leave_league.php'(q) {
    const p = current(q);
    if (p) p.leagueId = 0;
    return { response: { message: 'You left the league.' } };
  },

  // Hi-lo: a card is drawn; the guess is judged against the next card. A win doubles the stake,
  // which is held as the player's win until cashed out; a loss loses it.
  'hilo.php'(q) {
    const p = current(q);
    if (!p) return { response: { action: '', w: '' } };
    const h = p.hilo;
    if (q.action === 'draw') { h.card = drawCard(); return { response: { action: 'draw', a: h.card, w: '' } }; }
    if (q.action === 'cashout') { p.bank += h.win; h.win = 0; return { response: { action: 'cashout', w: '', bank: String(p.bank) } }; }
    const stake = Number(q.ba) || 0;
    const fromWin = h.win > 0 && stake === h.win;
    if (!fromWin && p.bank < stake) return { response: { action: q.action, w: 'n' } };
    if (fromWin) h.win = 0; else p.bank -= stake;
    const b = drawCard();
    const diff = cardValue(b) - cardValue(q.a || h.card);
    const won = q.action === 'hi' ? diff > 0 : diff < 0;
    h.win = won ? stake * 2 : 0;
    h.card = b;
    return { response: { action: q.action, a: q.a, b, w: won ? 'd' : 'a', ba: String(h.win) } };
  },

  // ---- Table -----------------------------------------------------------------------------

  'setup.php'() { return { response: { message: '' } }; },
  'get_poker.php'(q) { return snapshot(q); },
  'synchronize.php'(q) { return sync(q); },
  'player_move.php'(q) {
    const p = current(q), t = tableOf(p);
    if (t && q.action !== 'start') move(t, p, q);
    return { response: { message: '' } };
  },
  'sitout.php'(q) {
    const p = current(q), t = tableOf(p);
    if (t) standUp(t, p);
    return { response: { message: 'You left the table.' } };
  },
  'join.php'(q) { return join(q, { action: q.action, buyin: q.buyin }); },
  'chat.php'(q) {
    const p = current(q);
    if (p) { p.chat = String(q.txt || ''); p.chatAt = Date.now(); }
    return 'ok';
  },
  'buy_jackpot.php'(q) {
    const p = current(q), t = tableOf(p);
    if (!t) return '';
    if (q.amount === 'none') { p.jackpot = ''; return '1'; }
    const cost = JACKPOT_COST[q.amount];
    if (cost && p.jackpot && p.jackpotRound === t.round) return '1';
    if (!cost || p.bank < cost) return '0';
    p.bank -= cost;
    p.jackpot = q.amount; p.jackpotRound = t.round;
    t.payout += cost;
    return '1';
  },
};

// ---- Cards and hands ---------------------------------------------------------------------

function drawCard() { return RANKS[Math.floor(Math.random() * 13)] + SUITS[Math.floor(Math.random() * 4)]; }
function newDeck() {
  const deck = [];
  for (const r of RANKS) for (const s of SUITS) deck.push(r + s);
  for (let i = deck.length - 1; i > 0; i--) { const j = Math.floor(Math.random() * (i + 1)); [deck[i], deck[j]] = [deck[j], deck[i]]; }
  return deck;
}
/** 2..14 from a card as the table sends it ("10H", "AS") or as the client cleans it ("Th", "As"). */
function cardValue(card) {
  const r = String(card).replace('10', 'T')[0].toUpperCase();
  return 'TJQKA'.includes(r) ? 10 + 'TJQKA'.indexOf(r) : Number(r);
}

/** A hand's rank from counting equal ranks: the bigger group, then its rank, then the kickers. */
function rankHand(cards) {
  const counts = {};
  for (const c of cards.filter(Boolean)) counts[cardValue(c)] = (counts[cardValue(c)] || 0) + 1;
  const groups = Object.entries(counts).map(([v, n]) => [n, Number(v)]).sort((a, b) => b[0] - a[0] || b[1] - a[1]);
  if (!groups.length) return { value: 0, name: '', category: 0 };
  const [n1, v1] = groups[0], n2 = groups[1] ? groups[1][0] : 0;
  let category, name;
  if (n1 >= 4) { category = 7; name = 'Four ' + RANK_NAMES[v1]; }
  else if (n1 === 3 && n2 >= 2) { category = 6; name = 'Full house, ' + RANK_NAMES[v1]; }
  else if (n1 === 3) { category = 3; name = 'Three ' + RANK_NAMES[v1]; }
  else if (n1 === 2 && n2 === 2) { category = 2; name = 'Two pair, ' + RANK_NAMES[v1] + ' and ' + RANK_NAMES[groups[1][1]]; }
  else if (n1 === 2) { category = 1; name = 'Pair of ' + RANK_NAMES[v1]; }
  else { category = 0; name = RANK_NAMES[v1].replace(/s$/, '').replace('Sixe', 'Six') + ' high'; }
  const kick = groups.slice(1, 3).reduce((s, g, i) => s + g[1] * (i ? 1 : 15), 0);
  return { value: 1000 + category * 2000 + v1 * 100 + kick / 3, name, category, cards: cards.filter(c => c && counts[cardValue(c)] === n1) };
}

// ---- The table ---------------------------------------------------------------------------

function tableOf(p) { return p && tables.find(t => t.seat.some(s => s && s.name === p.name)); }
function seatOf(t, name) { return t.seat.findIndex(s => s && s.name === name); }
function humans(t) { return t.seat.map((s, i) => i).filter(i => t.seat[i] && !named(t.seat[i].name).robot); }
function inHand(t) { return t.seat.map((s, i) => i).filter(i => t.seat[i] && !t.seat[i].folded); }
function positions(t) { return t.seats === 5 ? [0, 2, 4, 6, 8] : [0, 1, 2, 3, 4, 5, 6, 7, 8]; }
/** The display seat: the asking player sits at 4, as the client expects. */
function display(t, k, mine) {
  const pos = positions(t);
  return mine < 0 ? pos[k] : pos[(k - mine + pos.indexOf(4) + t.seats) % t.seats];
}

function put(t, i, amount) {
  const s = t.seat[i], chips = Math.min(amount, s.stack);
  s.stack -= chips; s.bet += chips; s.lbet = chips; t.pot += chips;
  t.streetBet = Math.max(t.streetBet, s.bet);
  return chips;
}

function startRound(t) {
  const seated = t.seat.map((s, i) => i).filter(i => t.seat[i]);
  if (!humans(t).length || seated.length < 2) { t.hand = 0; t.text = 'Waiting for players'; return; }
  t.deck = newDeck(); t.board = []; t.pot = 0; t.streetBet = 0; t.winners = []; t.jackpotWin = ''; t.jackpotKey = '';
  for (const i of seated) {
    const s = t.seat[i];
    if (named(s.name).robot && s.stack < t.bb) s.stack = t.limit / 2;
    Object.assign(s, { cards: [t.deck.pop(), t.deck.pop()], bet: 0, lbet: 0, action: '', folded: false, acted: false });
  }
  t.dealer = seated[(seated.indexOf(t.dealer) + 1) % seated.length] ?? seated[0];
  const after = k => seated[(seated.indexOf(t.dealer) + k) % seated.length];
  put(t, after(1), t.sb);
  t.lead = after(2); t.round = ++rounds;
  t.hand = 3; t.text = 'New hand, blinds ' + money(t.sb) + '/' + money(t.bb); t.sfx = 'shuffle';
  t.next = Date.now() + 800;
}

/** The first seat after the lead that still has to act this street. */
function nextToAct(t) {
  for (let k = 1; k <= t.seats; k++) {
    const i = (t.lead + k) % t.seats, s = t.seat[i];
    if (s && !s.folded && s.stack > 0 && (!s.acted || s.bet < t.streetBet)) return i;
  }
}

/** The next seat is to act, or the street ends and the next is dealt, or the hand ends. */
function advance(t) {
  if (inHand(t).length < 2 || !inHand(t).some(i => !named(t.seat[i].name).robot)) return showdown(t);
  const who = nextToAct(t);
  if (who !== undefined) { t.toAct = who; t.turnStart = Date.now(); return; }
  if (t.hand >= 10) return showdown(t);
  t.hand = t.hand < 6 ? 6 : t.hand + 2;
  const deal = t.hand === 6 ? 3 : 1;
  for (let n = 0; n < deal; n++) t.board.push(t.deck.pop());
  t.text = { 6: 'The flop', 8: 'The turn', 10: 'The river' }[t.hand]; t.sfx = 'deal2';
  t.streetBet = 0; t.lead = t.dealer;
  for (const i of inHand(t)) Object.assign(t.seat[i], { bet: 0, acted: false });
  advance(t);
}

function showdown(t) {
  while (t.board.length < 5) t.board.push(t.deck.pop());
  const live = inHand(t);
  const ranked = live.map(i => ({ i, r: rankHand(t.seat[i].cards.concat(t.board)) })).sort((a, b) => b.r.value - a.r.value);
  const best = ranked.filter(x => x.r.value === ranked[0].r.value);
  const share = Math.floor(t.pot / best.length);
  t.winners = best.map(x => ({ seat: x.i, amount: share, type: best.length > 1 ? 'split' : 'win', cards: x.r.cards }));
  for (const i of t.seat.map((s, k) => k).filter(k => t.seat[k] && t.seat[k].cards.length)) {
    const p = named(t.seat[i].name), won = best.some(x => x.i === i);
    p.handsPlayed++; p.points += won ? 35 : 10;
    if (won) { p.handsWon++; p.streak++; t.seat[i].stack += share; } else p.streak = 0;
  }
  const top = best[0], winner = named(t.seat[top.i].name);
  t.text = best.map(x => t.seat[x.i].name).join(' and ') + (best.length > 1 ? ' split ' : ' wins ') + money(t.pot) + (live.length > 1 ? ' with ' + top.r.name : '');
  if (winner.jackpot && top.r.category >= 3) {
    const prize = Math.min(t.jackpot[winner.jackpot], Math.max(t.payout, t.jackpot[winner.jackpot]));
    winner.bank += prize; t.jackpotWin = String(prize); t.jackpotKey = winner.name + ': ' + top.r.name;
  }
  for (const i of t.seat.map((s, k) => k).filter(k => t.seat[k])) named(t.seat[i].name).jackpot = '';
  t.hand = 14; t.toAct = -1; t.sfx = 'collectchips'; t.next = Date.now() + 2500;
}

/** Robots take a moment, then call what is bet or check. */
function tick(t) {
  if (t.hand === 0 || (t.hand < 5 && !humans(t).length)) { if (humans(t).length) startRound(t); return; }
  const robot = t.toAct >= 0 && named(t.seat[t.toAct].name).robot;
  if (robot && Date.now() - t.turnStart >= ROBOT_TURN) act(t, t.toAct, { action: t.streetBet > t.seat[t.toAct].bet ? 'call' : 'check' });
  if (Date.now() < t.next) return;
  if (t.hand === 3) { if (t.seat[t.lead]) put(t, t.lead, t.bb); t.hand = 4; t.next = Date.now() + 800; }
  else if (t.hand === 4) { t.hand = 5; t.text = 'Cards are dealt'; t.sfx = ''; advance(t); }
  else if (t.hand === 14) { t.hand = 15; t.next = Date.now() + 800; }
  else if (t.hand === 15) startRound(t);
}
setInterval(() => tables.forEach(tick), 100).unref();

function move(t, p, q) {
  const i = seatOf(t, p.name);
  if (i === t.toAct && t.hand >= 5 && t.hand <= 12) act(t, i, q);
}

function act(t, i, q) {
  const s = t.seat[i], owed = t.streetBet - s.bet;
  if (q.action === 'fold') { s.folded = true; s.action = 'fold'; t.sfx = 'fold'; }
  else if (q.action === 'check' && owed <= 0) { s.action = 'check'; t.sfx = 'check'; }
  else if (q.action === 'bet') {
    const before = t.streetBet, chips = put(t, i, Math.max(Number(q.betamount) || 0, owed));
    s.action = s.stack === 0 ? 'allin' : t.streetBet > before ? (before > 0 ? 'raise' : 'bet') : 'call';
    if (t.streetBet > before) for (const k of inHand(t)) if (k !== i) t.seat[k].acted = false;
    t.sfx = s.action; t.text = s.name + ' ' + (s.action === 'allin' ? 'is all in' : s.action + 's ' + money(chips));
  } else { put(t, i, owed); s.action = s.stack === 0 ? 'allin' : 'call'; t.sfx = 'call'; }
  if (q.action !== 'bet') t.text = s.name + ' ' + { fold: 'folds', check: 'checks', call: 'calls', allin: 'is all in' }[s.action];
  s.acted = true;
  t.toAct = -1;
  advance(t);
}

function join(q, move) {
  const p = current(q), t = tables.find(x => String(x.id) === String(q.gameID)) || tables[0];
  if (!p) return { response: { message: 'Log in first.' } };
  if (tableOf(p)) return { response: { message: 'You are seated.' } };
  const buyin = Math.min(Math.max(Number(move.buyin) || 0, t.low), t.limit);
  if (p.bank < buyin) { p.notify = 'You need ' + money(t.low) + ' to sit at this table.'; return { response: { message: p.notify } }; }
  const wanted = positions(t).indexOf(Number(move.action));
  const k = wanted >= 0 && !t.seat[wanted] ? wanted : t.seat.findIndex(x => !x);
  if (k < 0) { p.notify = 'The table is full.'; return { response: { message: p.notify } }; }
  p.bank -= buyin; p.notify = '';
  t.seat[k] = { name: p.name, stack: buyin, cards: [], bet: 0, lbet: 0, action: '', folded: true, acted: false };
  return { response: { message: 'You sat down with ' + money(buyin) + '.' } };
}

function standUp(t, p) {
  const i = seatOf(t, p.name);
  if (i < 0) return;
  p.bank += t.seat[i].stack;
  t.seat[i] = null;
  if (t.toAct === i) { t.toAct = -1; advance(t); }
  if (!humans(t).length) { t.hand = 0; t.text = 'Waiting for players'; }
}

function snapshot(q) {
  const p = current(q);
  const t = tableOf(p) || tables.find(x => String(x.id) === String(q.gameID)) || tables[0];
  const mine = p ? seatOf(t, p.name) : -1;
  const r = { gameID: String(t.id), time: String(Math.floor(Date.now() / 1000)), tablename: t.name, shift: String(mine < 0 ? 0 : display(t, 0, mine)),
    iam: String(mine < 0 ? -1 : 4), tomove: String(t.toAct < 0 ? -1 : display(t, t.toAct, mine)), hand: String(t.hand),
    dealer: String(display(t, t.dealer, mine)), points: String(p ? p.points : 0), tableColour: t.colour,
    tablelow: String(t.low), tablelimit: String(t.limit), jackpotLow: String(t.jackpot.low), jackpotMed: String(t.jackpot.med),
    jackpotHi: String(t.jackpot.hi), payoutBank: String(t.payout), level: p ? 'Level ' + level(p) : '', levelPrg: p ? String((p.points % 50) / 50) : '0',
    dealertxt: t.text, shifttomove: t.toAct < 0 ? '' : t.seat[t.toAct].name, debug: '', notify: (p && p.notify) || '',
    tablebet: String(t.streetBet), playerbet: String(mine < 0 ? 0 : t.seat[mine].bet), mypot: String(mine < 0 ? 0 : t.seat[mine].stack),
    p4action: mine < 0 ? '' : t.seat[mine].action, winpot: String(t.pot), tablepot: money(t.pot), mraise: String(Math.max(t.bb, t.streetBet * 2)),
    sb: String(t.sb), bb: String(t.bb), speed: String(t.speed), sfx: t.sfx, rake: '', blankBet: '$0',
    jackpotWin: t.hand >= 14 ? t.jackpotWin : '', jackpotKey: t.jackpotKey, cards4a: '', cards4b: '' };
  for (let n = 0; n < 5; n++) {
    const w = t.hand >= 14 ? t.winners[n] : undefined;
    r['winner' + (n + 1)] = w ? t.seat[w.seat].name : '';
    r['win' + (n + 1)] = w ? w.cards.join(',') : '';
    r['winType' + (n + 1)] = w ? w.type : '';
    r['tablecards' + n] = t.board[n] || 'na';
  }
  for (let d = 0; d < 10; d++) r['p' + d + 'potwin'] = '0';
  for (let d = 0; d < 9; d++) Object.assign(r, { ['names' + d]: '', ['pots' + d]: '0', ['avat' + d]: '', ['p' + d + 'country']: '',
    ['cards' + d + 'a']: '', ['cards' + d + 'b']: '', ['p' + d + 'bet']: '', ['level' + d]: '', ['p' + d + 'action']: '',
    ['p' + d + 'lbet']: '$0', ['p' + d + 'streak']: '0', ['p' + d + 'chat']: '' });
  t.seat.forEach((s, k) => {
    if (!s) return;
    const d = display(t, k, mine), who = named(s.name), open = k === mine || (t.hand >= 14 && !s.folded);
    const card = c => !c ? '' : open ? c : 'facedown';
    Object.assign(r, { ['names' + d]: s.name, ['pots' + d]: String(s.stack), ['avat' + d]: who.avatar, ['p' + d + 'country']: who.country,
      ['cards' + d + 'a']: card(s.cards[0]), ['cards' + d + 'b']: card(s.cards[1]), ['p' + d + 'bet']: s.folded && s.cards.length ? 'F' : String(s.bet),
      ['level' + d]: String(level(who)), ['p' + d + 'action']: s.action, ['p' + d + 'lbet']: money(s.lbet),
      ['p' + d + 'streak']: String(who.streak), ['p' + d + 'chat']: Date.now() - (who.chatAt || 0) < 6000 ? who.chat : '' });
    const w = t.hand >= 14 && t.winners.find(x => x.seat === k);
    if (w) r['p' + d + 'potwin'] = money(w.amount);
  });
  return { response: r };
}

function sync(q) {
  const p = current(q), t = tableOf(p);
  const left = t && t.toAct >= 0 ? Math.max(1, 45 - Math.floor((Date.now() - t.turnStart) / 1000)) : 0;
  return { response: { sitout: '', message: '', xtplayer: t && t.toAct >= 0 ? t.seat[t.toAct].name : '', xttime: String(left) } };
}

// ---- Serving -----------------------------------------------------------------------------

const server = http.createServer((req, res) => {
  const url = new URL(req.url, 'http://' + req.headers.host);
  const q = Object.fromEntries(url.searchParams);
  const name = url.pathname.replace(/^\/api2\.5\//, '');
  if (/^avatars\/[\w.-]+\.jpg$/.test(name)) { res.writeHead(200, { 'Content-Type': 'image/jpeg' }); return res.end(BLANK_JPG); }
  const handler = api[name];
  if (!url.pathname.startsWith('/api2.5/') || !handler) { res.writeHead(404); return res.end('not found'); }
  let body = '';
  req.on('data', chunk => { body += chunk; });
  req.on('end', () => {
    const answer = handler(q, req.headers.host, Object.fromEntries(new URLSearchParams(body)));
    res.writeHead(200, { 'Content-Type': typeof answer === 'string' ? 'text/plain; charset=utf-8' : 'application/json' });
    res.end(typeof answer === 'string' ? answer : JSON.stringify(answer));
  });
});

const io = new Server(server);
io.on('connection', socket => {
  const on = (event, work) => socket.on(event, (usr, ack) => {
    try { work(usr || {}); } catch (e) { console.error(event, e); }
    if (typeof ack === 'function') ack();
  });
  const fields = s => Object.fromEntries(new URLSearchParams(String(s || '')));
  on('get_poker', usr => socket.emit('gotPoker', snapshot(usr)));
  on('get_sync', usr => socket.emit('gotSync', sync(usr)));
  on('get_rank', usr => socket.emit('gotRank', rankHand(String(usr.data || '').split(',').map(c => c.replace(/'/g, '')))));
  on('get_playermove', usr => { const p = current(usr), t = tableOf(p); if (t) move(t, p, fields(usr.playerMove)); });
  const joinGame = usr => socket.emit('gotJoinGame', join(usr, fields(usr.joinGame)));
  on('get_joingame', joinGame);
  on('get_joinGame', usr => { if (usr.joinGame) joinGame(usr); });
});

server.listen(PORT, '127.0.0.1', () => console.log('server stand-in on http://127.0.0.1:' + PORT + '/api2.5/'));
