<html>
<head>
<title>fenvozo administration - Connection pool</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Connection pool</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="pool_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Pool</td><td><input type="text" name="pool" value="%pool%" size="40"></td></tr>
<tr><td>Driver</td><td><input type="text" name="driver" value="%driver%" size="40"></td></tr>
<tr><td>URL</td><td><input type="text" name="url" value="%url%" size="60"></td></tr>
<tr><td>Username</td><td><input type="text" name="username" value="%username%" size="40"></td></tr>
<tr><td>Password</td><td><input type="password" name="password" value="%password%" size="40"></td></tr>
<tr><td>Verify password</td><td><input type="password" name="vpassword" value="%vpassword%" size="40"></td></tr>
<tr><td>Initial size</td><td><input type="text" name="init_size" value="%init_size%" size="10"></td></tr>
<tr><td>Maximum size</td><td><input type="text" name="max_size" value="%max_size%" size="10"></td></tr>
<tr><td>Timeout</td><td><input type="text" name="timeout" value="%timeout%" size="10"></td></tr>
<tr><td>Other parameters (name=value a line)</td><td><textarea name="parameters" rows="4" cols="50">%parameters%</textarea></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
