/// <summary>
/// The RTF control words the reader and writer know by name; RtfControlWordTable maps each
/// member to its spelling. <see cref="Unknown"/> is a word the table does not hold.
/// </summary>
internal enum ControlWord
{
    Unknown = 0,
    @as,
    aw, hd, be, n, fa, hq, ez, ic, p, hy, z, cd, br, hf, ad, fm,
    du, v, ej, fn, fb, ei, ab, bh, eo, cs, cl, ey, fo, s, fp, cb,
    fl, ft, az, ec, eh, gw, es, dc, ds, dd, bk, bs, fs, dt, fr, ea,
    cz, ed, ep, hc, eb, bl, hw, ho, i, de, bz, gh, el, ai, gu, cr,
    bq, dz, ev, gd, k, e, fg, am, gb, ex, au, gf, gy, ek, al, fq,
    dy, en, ga, eu, ae, ck, ci, er, ao, gm, q, gc, hv, cj, ij, db,
    cx, bp, cv, hm, fu, bx, fz, hg, ii, fx, cc, ih, cp, da, cq, ew,
    cy, hk, dk, f, gg, fw, ia, cu, cw, hj, fy, ht, ac, g, gz, dw,
    hu, cn, hi, hh, ct, he, df, dx, ig, ha, hx, hz, di, hn, dv, hl,
    ag, an, af, gi, bt, gv, eg, ef, fh, ba, et, by, bf, fk, bg, gj,
    av, dm, dq, fv, cg, hp, gs, aj, hb, fj, b, gp, m, c, ay, fi,
    r, dp, d, dn, gl, eq, ff, at, y, hs, go, dr, aa, hr, bj, dl,
    ap, bu, co, fc, ib, w, fe, o, bi, l, gn, ar, fd, cf, bd, t,
    ax, j, ge, aq, dg, h, ch, header, em, ie, bn, gq, ee, bo, ak, bm,
    gx, gt, dj, ik, bw, gk, bv, gr, x, ah, dh, ce, bc, cm, ca, bb,
    id,

    /// <summary>The paragraph mark, \par.</summary>
    par = cp,
    /// <summary>The Unicode fallback length, \uc.</summary>
    uc = ao,
    /// <summary>A Unicode character, \u; the table's header word is <see cref="header"/>.</summary>
    u = ik,
}
